// Stand-in for the maker's shared library (namespace DraftingExtensions): the exception type, the
// message helper, the symbol column names and a licence client. The licence server cannot be had
// here, so the client always refuses.
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace DraftingExtensions
{
    /// <summary>
    /// An error that the add-in raises itself, with its code in the message.
    /// </summary>
    public class ApplicationDefinedException(string Message) : Exception(Message);

    /// <summary>
    /// The two columns of a symbol entry.
    /// </summary>
    public enum StringType { UTF16, ASCII }

    public static class Utility
    {
        /// <summary>
        /// Shows the caller's code and the exception's message to the user.
        /// </summary>
        public static void DisplayMessage(SldWorks App, Exception Ex, string Code)
        {
            App.SendMsgToUser2($"{Code}: {Ex.Message}", (int)swMessageBoxIcon_e.swMbStop, (int)swMessageBoxBtn_e.swMbOk);
        }
    }

    /// <summary>
    /// A licence client whose server cannot be reached: it never connects.
    /// </summary>
    public class License
    {
        public License(SldWorks App, string Product, string ProductID, string LicenseFile) { }

        public void Connect() { }

        public bool IsConnected() => false;

        public void Disconnect() { }
    }
}
