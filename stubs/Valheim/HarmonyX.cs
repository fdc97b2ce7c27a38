// Stand-in for the one member of the Harmony build that BepInEx ships which Lib.Harmony lacks: UnpatchSelf.
// Everything else Husbandry calls of HarmonyLib is the real Lib.Harmony from NuGet.
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        /// <summary>Removes every patch this Harmony instance's id installed.</summary>
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
