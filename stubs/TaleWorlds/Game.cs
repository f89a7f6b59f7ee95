// Stand-in for the game that loads this module: the types and members that the module uses, and
// what the game's part needs. The two patched methods ignore locks, as the game's own do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;

namespace TaleWorlds.Library
{
    public struct Color { }
    public static class Colors { public static Color White; }
    public record InformationMessage(string Information, Color Color);
    public static class InformationManager
    {
        // The game's message log is standard output here.
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }
}

namespace TaleWorlds.Core
{
    public class ItemCategory { }
    public record ItemObject(string Name, ItemCategory ItemCategory, int Value);
    /// <summary>
    /// The game's EquipmentElement also carries an item modifier, but this one holds only the item,
    /// so stacks are matched by item alone.
    /// </summary>
    public record struct EquipmentElement(ItemObject Item) { public int ItemValue => Item.Value; }
    public record struct ItemRosterElement(EquipmentElement EquipmentElement, int Amount);
    public class ItemRoster : List<ItemRosterElement>
    {
        public ItemRosterElement[] GetCopyOfAllElements() => ToArray();
        public void AddToCounts(EquipmentElement element, int number, bool removeDepleted)
        {
            int i = FindIndex(e => e.EquipmentElement == element);
            if (i < 0) { Add(new ItemRosterElement(element, number)); return; }
            this[i] = new ItemRosterElement(element, this[i].Amount + number);
            if (removeDepleted && this[i].Amount == 0) RemoveAt(i);
        }
    }
}

namespace TaleWorlds.CampaignSystem
{
    public class CharacterObject { }
    public class PartyBase { public ItemRoster ItemRoster { get; } = new ItemRoster(); }
    public class Campaign
    {
        private readonly object[] _behaviors;
        public Campaign(params object[] behaviors) => _behaviors = behaviors;
        public static Campaign Current { get; set; }
        public T GetCampaignBehavior<T>() => _behaviors.OfType<T>().FirstOrDefault();
    }
    public class PartyScreenLogic
    {
        public PartyBase RightOwnerParty { get; } = new PartyBase();
        public void RemoveItemFromItemRoster(ItemCategory itemCategory, int numOfItemsLeftToRemove)
        {
            foreach (var element in RightOwnerParty.ItemRoster.GetCopyOfAllElements().Where(e => e.EquipmentElement.Item.ItemCategory == itemCategory))
            {
                int num = Math.Min(numOfItemsLeftToRemove, element.Amount);
                RightOwnerParty.ItemRoster.AddToCounts(element.EquipmentElement, -num, true);
                numOfItemsLeftToRemove -= num;
            }
        }
    }
}

namespace TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors
{
    public interface IInventoryLockTracker { IEnumerable<EquipmentElement> GetLocks(); }
    // Holds what the player locked in the inventory screen.
    public class InventoryLockTracker : IInventoryLockTracker
    {
        public List<EquipmentElement> Locks { get; } = new List<EquipmentElement>();
        public IEnumerable<EquipmentElement> GetLocks() => Locks;
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection
{
    public class PartyCharacterVM
    {
        public int GetNumOfCategoryItemPartyHas(ItemRoster items, ItemCategory itemCategory) =>
            items.Where(e => e.EquipmentElement.Item.ItemCategory == itemCategory).Sum(e => e.Amount);
    }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad() { }

        // Loads a module as the game does at start, from the SubModule.xml in its folder.
        public static void LoadSubModules(string folder)
        {
            foreach (var subModule in XDocument.Load(Path.Combine(folder, "SubModule.xml")).Descendants("SubModule"))
            {
                var assembly = Assembly.LoadFrom(Path.Combine(folder, subModule.Element("DLLName").Attribute("value").Value));
                var type = assembly.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value);
                ((MBSubModuleBase)Activator.CreateInstance(type)).OnSubModuleLoad();
            }
        }
    }
}
