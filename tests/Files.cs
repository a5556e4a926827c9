using Xunit;

// The tests share the add-in's static state and the files under the common application data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiffTool.Tests
{
    /// <summary>
    /// The add-in's files, where the add-in reads and writes them.
    /// </summary>
    public static class Files
    {
        public static readonly string Root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
            "\\Drafting Extensions\\SolidWorks\\Diff Tool\\";
        public static readonly string Symbols = Root + "Symbols.json";

        public static string State(string Drawing) => Root + $"States\\{Drawing}.json";

        /// <summary>
        /// Puts the shipped Symbols.json where ConnectToSW reads it, and loads it as ConnectToSW does.
        /// </summary>
        public static void InstallSymbols()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Symbols.json"), Symbols, true);
            Application.GetSymbols(Symbols);
        }
    }
}
