// The host's part: loads the plug-in as the mod loader does, runs the game's content loading,
// prints what was registered, puts the player's body into the world and runs one frame for each
// key named in the arguments (e.g. F3 F4 F5), calling the plug-in's Update as the engine does.
using ItemQualities.ContentManagement;
using RalleVio;
using RoR2;
using UnityEngine;

var plugin = new GameObject("Test").AddComponent<Initialize>();
QualityContentManager.LoadContent();

foreach (ItemDef item in ItemCatalog.allItemDefs)
{
    Console.WriteLine($"{Language.GetString(item.nameToken)} ({item.tier})");
    Console.WriteLine($"  pickup: {Language.GetString(item.pickupToken).Replace("\n", "\n          ")}");
    Console.WriteLine($"  description: {Language.GetString(item.descriptionToken).Replace("\n", "\n               ")}");
}
foreach (BuffDef buff in BuffCatalog.buffDefs)
{
    Console.WriteLine($"Buff: {Language.GetString(buff.name)}");
}

var player = new GameObject("Player").AddComponent<CharacterMaster>();
player.gameObject.AddComponent<PlayerCharacterMasterController>();
player.SpawnBody(new Vector3(12f, 3f, -40f));
foreach (string key in args)
{
    Console.WriteLine($"Frame: {key} down");
    Input.SetKeysDown(Enum.Parse<KeyCode>(key));
    plugin.gameObject.SendMessage("Update");
}
