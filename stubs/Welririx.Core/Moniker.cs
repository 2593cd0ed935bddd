// Part of the replacement of the platform, written from its callers.
namespace Welririx.Core
{
    /// <summary>
    /// The parts of a component moniker "[Agency.]Family.Component", e.g. "Welririx.CDR.JournalSetup".
    /// </summary>
    public class Moniker
    {
        public Moniker(string name)
        {
            Name = name;
        }

        /// <summary>The moniker as written.</summary>
        public string Name { get; private set; }

        /// <summary>The product family: the part before the last ("CDR"); "" when there is none.</summary>
        public static string GetFamilyName(string moniker)
        {
            string[] parts = (moniker ?? "").Split('.');
            return parts.Length >= 2 ? parts[parts.Length - 2] : "";
        }

        /// <summary>The component: the last part ("JournalSetup").</summary>
        public static string GetCompName(string moniker)
        {
            string[] parts = (moniker ?? "").Split('.');
            return parts[parts.Length - 1];
        }
    }
}
