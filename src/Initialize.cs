using BepInEx;
using R2API;
using R2API.Utils;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace RalleVio
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency("com.bepis.r2api.items")]
    [BepInDependency("com.bepis.r2api.language")]
    public class Initialize : BaseUnityPlugin
    {
        /// <summary>
        /// The GUID identifies the plugin to BepInEx; changing it makes the mod look like a
        /// different plugin to anything that depends on it.
        /// </summary>
        public const string PluginGUID = "Dradatix.Test";
        public const string PluginAuthor = "Dradatix";
        public const string PluginName = "Test";
        public const string PluginVersion = "1.3.1";

        //The Awake() method is run at the very start when the game is initialized.
        public void Awake()
        {
            Log.Init(Logger);

            // Gets the file path where this DLL is located
            // So if Test.dll is in C:/MyDLL, then this value is equal to "C:/MyDLL"
            AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "dradatixbundle"));

            // Make sure the Asset Bundle is valid and exists before we try to set it as object variable AssetBundle.
            if (!assetBundle)
            {
                // Loading carries on after this error; each item's Init then hits bundle.LoadAsset
                // on a null bundle.
                Log.Error("AssetBundle failed to load!");
            }

           // Load Microbial Bullets
            Items.MicrobialBullets.Init(assetBundle);
            // Each quality class registers a content-load callback that reads its base item's
            // ItemDef, so the base Init has to run before it.
            Items.QualityMicrobialBullets.Init();
            
            // Load Biomissiles
            Items.Biomissiles.Init(assetBundle);
            Items.QualityBiomissiles.Init();

            // Load Sour Salt Shaker
            Items.SourSaltShaker.Init(assetBundle);
            Items.QualitySourSaltShaker.Init();

            // Load Anatomy Textbook
            Items.AnatomyTextbook.Init(assetBundle);
            Items.QualityAnatomyTextbook.Init();
        }

        /// <summary>
        /// Unity calls this every frame; it polls the F3, F4 and F5 debug spawns.
        /// </summary>
        private void Update()
        {
            Items.MicrobialBullets.Update();
            Items.Biomissiles.Update();
            Items.AnatomyTextbook.Update();
            Items.SourSaltShaker.Update();
        }
    }
}
