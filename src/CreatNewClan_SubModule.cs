/*
 * Registers the mod with the game. On load it applies the assembly's Harmony patches and shows an
 * in-game message if that throws. It shows a confirmation message just before the initial screen
 * is set as root.
 */
using System;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace CreatNewClan
{
    class CreatNewClan_SubModule : MBSubModuleBase
    {
        protected override void OnSubModuleLoad()
        {
            try
            {
                base.OnSubModuleLoad();
                // PatchAll scans this assembly for [HarmonyPatch] classes, which is how the prefix
                // in Patch gets attached.
                new HarmonyLib.Harmony("mod.valretia.zalvito").PatchAll();
            }
            catch (Exception)
            {
                InformationManager.DisplayMessage(new InformationMessage("载入错误"));
            }
        }
        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            base.OnBeforeInitialModuleScreenSetAsRoot();
            InformationManager.DisplayMessage(new InformationMessage("成功载入CreatNewClan"));
        }
    }
}
