/*
 * Uses xUnit to check that the loaded module makes the party screen count and spend only horses
 * that are not locked. The static constructor sends console output to one shared writer and loads
 * the module from the SubModule.xml in the test folder, so the load message can be read back
 * later. Each test except LoadShowsMessage calls Party to put a fresh Campaign.Current with a lock
 * tracker in place and fill the roster. It then calls the screen's methods and compares the roster
 * with the name-and-amount text from Left.
 */
using System;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace LockedNotUpgrade.Tests
{
    // One class, since Campaign.Current is shared; the module is loaded once, as Harmony patches live for the process.
    public class SubModuleTests
    {
        static readonly StringWriter Log = new StringWriter();
        static readonly ItemCategory Horse = new ItemCategory();
        readonly PartyScreenLogic screen = new PartyScreenLogic();

        /// <summary>
        /// Output is redirected before loading, so the module's load message goes into Log.
        /// </summary>
        static SubModuleTests()
        {
            Console.SetOut(Log);
            MBSubModuleBase.LoadSubModules(AppContext.BaseDirectory);
        }

        /// <summary>
        /// The roster belongs to the screen field, and xUnit makes a new instance for each test, so
        /// each test starts with an empty roster. The locked stack is worth 50, the cheapest horse,
        /// so it would be taken first if it were not locked.
        /// </summary>
        ItemRoster Party(bool withLock)
        {
            var locked = new ItemObject("locked", Horse, 50);
            var tracker = new InventoryLockTracker();
            if (withLock) tracker.Locks.Add(new EquipmentElement(locked));
            Campaign.Current = new Campaign(tracker);
            var roster = screen.RightOwnerParty.ItemRoster;
            void Add(ItemObject item, int amount) => roster.AddToCounts(new EquipmentElement(item), amount, true);
            Add(new ItemObject("dear", Horse, 300), 2);
            Add(locked, 3);
            Add(new ItemObject("cheap", Horse, 100), 2);
            Add(new ItemObject("sword", new ItemCategory(), 10), 4);
            return roster;
        }

        static string Left(ItemRoster roster) => string.Join(", ", roster.Select(e => $"{e.EquipmentElement.Item.Name} {e.Amount}"));

        [Fact]
        public void LoadShowsMessage() => Assert.Contains("locked horses loaded", Log.ToString());

        [Fact]
        public void CountLeavesOutLockedItemsAndOtherCategories() =>
            Assert.Equal(4, new PartyCharacterVM().GetNumOfCategoryItemPartyHas(Party(true), Horse));

        [Fact]
        public void UpgradeUsesCheapestUnlockedFirstAndLeavesLockedWhole()
        {
            var roster = Party(true);
            // The unlocked horses are cheap 2 (100) and dear 2 (300). Taking 3 uses both cheap and
            // one dear, which leaves dear 1.
            screen.RemoveItemFromItemRoster(Horse, 3);
            Assert.Equal("dear 1, locked 3, sword 4", Left(roster));
        }

        [Fact]
        public void UpgradeRemovesNoMoreWhenUnlockedStockRunsShort()
        {
            var roster = Party(true);
            // Only 4 unlocked horses exist, so asking for 6 empties both stacks and leaves the
            // locked 3 alone.
            screen.RemoveItemFromItemRoster(Horse, 6);
            Assert.Equal("locked 3, sword 4", Left(roster));
        }

        [Fact]
        public void CampaignWithNoLocksCountsAndUsesUpEveryStack()
        {
            var roster = Party(false);
            // Without a lock, all 2 + 3 + 2 horses count. Taking 4 uses locked 3 at 50 first, then
            // one cheap.
            Assert.Equal(7, new PartyCharacterVM().GetNumOfCategoryItemPartyHas(roster, Horse));
            screen.RemoveItemFromItemRoster(Horse, 4);
            Assert.Equal("dear 2, cheap 1, sword 4", Left(roster));
        }
    }
}
