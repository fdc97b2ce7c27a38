using System.Collections.Generic;
using Husbandry.Idle;
using Husbandry.Offline;
using Husbandry.Patches;

namespace Husbandry.Commands
{
    /// <summary>The <c>husbandry</c> console command: what the plugin is doing on this machine.</summary>
    internal static class HusbandryCommand
    {
        internal static void Register()
        {
            new Terminal.ConsoleCommand("husbandry", "what Husbandry is doing on this machine", args =>
            {
                foreach (string line in Report()) args.Context.AddString(line);
            });
        }

        /// <summary>The steward's account, then the counters that nothing else reads.</summary>
        private static List<string> Report()
        {
            List<string> lines = Steward.Report();
            lines.Add("--- husbandry (here) ---");
            lines.Add("  idle       " + Drowse.Skipped + " skipped, " + Drowse.Thought + " thought, " + Drowse.Dozing + " dozing check(s)");
            lines.Add("  breeding   " + BreedPatch.Skipped + " refused at the cap");
            lines.Add("  shoving    " + (ShovingPatch.Armed ? "armed" : "not armed yet"));
            return lines;
        }
    }
}
