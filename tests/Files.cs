using System.Text.Json;
using DiffTool;
using Xunit;

// The tests share the add-in's static state and the files under the common application data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiffToolTests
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
        /// The serializer options of SaveState and CompareStates.
        /// </summary>
        public static JsonSerializerOptions Options()
        {
            JsonSerializerOptions Options = new() { WriteIndented = true };
            Options.Converters.Add(new InferredTypesConverter());
            Options.Converters.Add(new DoubleConverter());
            return Options;
        }

        /// <summary>
        /// Puts the shipped Symbols.json where ConnectToSW reads it.
        /// </summary>
        public static void InstallSymbols()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Symbols.json"), Symbols, true);
        }
    }
}
