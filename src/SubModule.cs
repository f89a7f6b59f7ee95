/*
 * Harmony patches, applied when the module loads, make troop upgrades in the party screen ignore
 * items the player has locked in inventory. One prefix replaces the count of items of a category
 * the party holds; the other replaces removal of items of that category. Both read the lock list
 * from the campaign's inventory lock tracker behavior and return false, so the game's own method
 * body never runs.
 */
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace LockedNotUpgrade
{
    public class SubModule : MBSubModuleBase
    {
        protected override void OnSubModuleLoad()
        {
            Logger.Log("locked horses loaded");
            var harmony = new HarmonyLib.Harmony("LockedNotUpgrade");



            // PatchAll scans this assembly for HarmonyPatch attributes and applies both nested
            // patch classes, so it must run before the patched methods are first called.
            harmony.PatchAll();


        }
        [HarmonyLib.HarmonyPatch(typeof(TaleWorlds.CampaignSystem.ViewModelCollection.PartyCharacterVM), "GetNumOfCategoryItemPartyHas")]
        internal class PatchGetNumOfCategoryItemPartyHas
        {
            /// <summary>
            /// The count is the sum of Amount over roster stacks in the category whose item is not
            /// locked; for example 3 pack horses plus 2 locked war horses in one category gives 3.
            /// </summary>
            public static bool Prefix(PartyCharacterVM __instance,ItemRoster items, ItemCategory itemCategory, ref int __result)
            {

                var num = 0;
                var _locks = Campaign.Current.GetCampaignBehavior<IInventoryLockTracker>()
                    .GetLocks();
                EquipmentElement[] lockedItems = _locks.ToArray();
                lockedItems = lockedItems.Where(val => val.Item.ItemCategory == itemCategory).ToArray();
                ItemRosterElement[] elements = items.Where(val => val.EquipmentElement.Item.ItemCategory == itemCategory).ToArray();

                if (lockedItems.Length > 0) {
                   
                    for (int i = 0; i < lockedItems.Length; i++)
                    {
                        // Matching is by item reference, so every stack of a locked item is
                        // dropped, whatever its modifier.
                        elements = elements.Where(val => val.EquipmentElement.Item != lockedItems[i].Item).ToArray();
                    }
                }

                foreach (var item in elements)
                {

                    if (item.EquipmentElement.Item.ItemCategory == itemCategory)
                    {
                        num += item.Amount;
                    }
                }
                
                __result = num;
                return false;
            }
        }
        [HarmonyLib.HarmonyPatch(typeof(TaleWorlds.CampaignSystem.PartyScreenLogic), "RemoveItemFromItemRoster")]
        internal class PatchRemoveItemFromItemRoster
        {
            /// <summary>
            /// Takes numOfItemsLeftToRemove items of the category from the right-hand party's
            /// roster, skipping locked items.
            /// </summary>
            public static bool Prefix(PartyScreenLogic __instance, ItemCategory itemCategory, int numOfItemsLeftToRemove)
            {
                var _locks = Campaign.Current.GetCampaignBehavior<IInventoryLockTracker>()
                    .GetLocks();
                EquipmentElement[] lockedItems = _locks.ToArray();
                int num = numOfItemsLeftToRemove;
                ItemRosterElement[] array = __instance.RightOwnerParty.ItemRoster.GetCopyOfAllElements();
                int count = __instance.RightOwnerParty.ItemRoster.Count;
                ItemRosterElement[] array2 = new ItemRosterElement[count];
                Array.Copy(array, 0, array2, 0, count);
                // Ascending value order spends the cheapest items first: needing 2 with stacks
                // worth 50 (1 item) and 80 (5 items) takes 1 at 50, then 1 at 80.
                Array.Sort(array2, (ItemRosterElement left, ItemRosterElement right) => left.EquipmentElement.ItemValue.CompareTo(right.EquipmentElement.ItemValue));

                

                if (lockedItems != null) {


                    for (int i = 0; i < lockedItems.Length; i++)
                    {

                        array2 = array2.Where(val => val.EquipmentElement.Item != lockedItems[i].Item)
                            .ToArray();

                    }
                }
             
                foreach (ItemRosterElement itemRosterElement in array2)
                {
                   
                    if (itemRosterElement.EquipmentElement.Item?.ItemCategory == itemCategory)
                    {
                        // An empty stack ends the whole scan, not just this element.
                        if (itemRosterElement.Amount == 0)
                        {
                            break;
                        }
                        int num2 = Math.Min(num, itemRosterElement.Amount);
                      
                        // A negative count removes items, and num2 never exceeds the stack size.
                        __instance.RightOwnerParty.ItemRoster.AddToCounts(itemRosterElement.EquipmentElement, -num2, true);
                        num -= num2;
                        if (num == 0)
                        {
                            break;
                        }
                    }
                }
                // Returning false stops the original method from removing the same items a second
                // time.
                return false;
            }
            


        }
        private static class Logger
        {
            /// <summary>
            /// Shows the text in white in the game's on-screen message log.
            /// </summary>
            public static void Log(string message, CharacterObject characterObject = null)
            {
                InformationManager.DisplayMessage(new InformationMessage(message, Colors.White));
            }
        }
    }
}
