// Plays the game's part: a campaign with one locked stack of horses, the module loaded from its
// SubModule.xml, the party screen's count of horses, then an upgrade of four troops that need one.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

var horse = new ItemCategory();
var sumpter = new ItemObject("Sumpter horse", horse, 100);
var tracker = new InventoryLockTracker();
tracker.Locks.Add(new EquipmentElement(sumpter));
Campaign.Current = new Campaign(tracker);
MBSubModuleBase.LoadSubModules(AppContext.BaseDirectory);

var screen = new PartyScreenLogic();
var items = screen.RightOwnerParty.ItemRoster;
void Add(ItemObject item, int amount) => items.AddToCounts(new EquipmentElement(item), amount, true);
Add(new ItemObject("Hunter", horse, 500), 2);
Add(sumpter, 2);
Add(new ItemObject("Courser", horse, 300), 2);
Add(new ItemObject("Saddle horse", horse, 200), 3);
Add(new ItemObject("Sword", new ItemCategory(), 50), 1);

Console.WriteLine($"Horses for upgrades (Sumpter horse locked): {new PartyCharacterVM().GetNumOfCategoryItemPartyHas(items, horse)}");
screen.RemoveItemFromItemRoster(horse, 4);
Console.WriteLine("Items left after upgrading 4 troops:");
foreach (var element in items)
    Console.WriteLine($"  {element.EquipmentElement.Item.Name}: {element.Amount}");
