using BepInEx;
using HarmonyLib;
using Husbandry.Commands;
using Husbandry.Config;
using Husbandry.Herd;
using Husbandry.Offline;
using Husbandry.Util;
using UnityEngine;

namespace Husbandry
{
    /// <summary>
    /// Binds the config, installs the patches and the console command, and drives the offline upkeep and
    /// the shoving clock every frame once a world is up.
    /// </summary>
    [BepInPlugin("brasarex.husbandry", "Husbandry", "1.1.0")]
    [BepInProcess("valheim.exe")]
    [BepInProcess("valheim_server.exe")]
    internal sealed class Plugin : BaseUnityPlugin
    {
        private Harmony _harmony;
        private bool _started;

        private void Awake()
        {
            // Set before the config is bound, so anything logged from here on has somewhere to go.
            // Before this line, Info and Warn drop their text.
            Log.Source = Logger;
            HusbandryConfig.Bind(Config);
            if (!HusbandryConfig.Enabled.Value)
            {
                Log.Info("Husbandry is switched off in config and is doing nothing.");
                enabled = false;   // no Update either, so neither clock runs
                return;
            }
            _harmony = new Harmony("brasarex.husbandry");
            _harmony.PatchAll();
            HusbandryCommand.Register();
        }

        private void Update()
        {
            // _started is cleared while there is no world, so the host check runs again on the
            // first frame of each world a ZNet exists for.
            if (ZNet.instance == null) _started = false;
            if (!_started)
            {
                ZNet net = ZNet.instance;
                if (net == null) return;   // no world yet
                _started = true;
                if (Steward.ShouldRun(net.IsServer(), HusbandryConfig.OfflineUpkeep.Value))
                    Steward.Begin();
                else
                {
                    Steward.End();
                    Log.Info("Husbandry: this machine does not hold the world, so the offline upkeep is not running here. The throttle still is.");
                }
            }
            // Both clocks run every frame. Steward.Tick returns at once unless this world began it,
            // and Shoving.Tick runs whether or not the upkeep does.
            Steward.Tick();
            Shoving.Tick(Time.time);
        }

        private void OnDestroy()
        {
            // _harmony stays null when the mod was off at Awake, so there may be nothing to
            // unpatch.
            _harmony?.UnpatchSelf();
        }
    }
}
