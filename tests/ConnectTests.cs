/*
 * Checks that connecting the add-in to the host registers its menu, menu items and popup items,
 * and that the enable callbacks report states from the licence and the selection count. It also
 * checks that connecting with no symbols file fails and tells the user. Each test puts the shared
 * symbols file in place or deletes it itself before connecting, because ConnectToSW reads that
 * file.
 */
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Xunit;

namespace DiffToolTests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectRegistersTheMenuAndItemsWhoseStatesFollowTheLicenceAndSelection()
        {
            // The symbols file must exist before ConnectToSW reads it, and the finally block
            // deletes it so the next test starts without one.
            Files.InstallSymbols();
            DrawingDoc Drawing = new() { PathName = "Bracket.SLDDRW" };
            SldWorks App = new() { IActiveDoc2 = Drawing };
            DiffTool.Application AddIn = new();
            try
            {
                // The second argument is the cookie the host passes to an add-in, and a true
                // result means the connection succeeded.
                Assert.True(AddIn.ConnectToSW(App, 7));
                Assert.Equal(["Diff Tool@&Tools"], App.Menus);
                Assert.Equal(["Save State@Diff Tool:SaveState:IsConnected",
                    "Condensed Output@Compare States@Diff Tool:CondensedOutput:IsConnected",
                    "Verbose Output@Compare States@Diff Tool:VerboseOutput:IsConnected"],
                    App.MenuItems.Select(I => $"{I.Name}:{I.Callback}:{I.EnableMethod}"));
                // The popup items must cover thirteen different selection types, so registering
                // one type twice would lower the count.
                Assert.Equal(13, App.PopupItems.Select(I => I.SelectType).Distinct().Count());
                Assert.All(App.PopupItems, I => Assert.Equal(("Name", "DisplayUserInterface", "PreventMultipleSelection"),
                    (I.Name, I.Callback, I.EnableMethod)));
                Assert.Empty(App.Messages);
                // The licence server refuses, so every item is disabled, and hidden for two selections.
                Assert.Equal(0, App.Invoke("IsConnected"));
                Drawing.SelectionManager.Selected.Add((new Note(), (int)swSelectType_e.swSelNOTES));
                Assert.Equal(0, App.Invoke("PreventMultipleSelection"));
                Drawing.SelectionManager.Selected.Add((new Note(), (int)swSelectType_e.swSelNOTES));
                // The second selected note changes the result from 0 to 4, while a single
                // selection keeps the refused-licence state.
                Assert.Equal(4, App.Invoke("PreventMultipleSelection"));
            }
            finally
            {
                // DisconnectFromSW runs in finally so the add-in's shared static state is released
                // even when an assertion fails.
                Assert.True(AddIn.DisconnectFromSW());
                File.Delete(Files.Symbols);
            }
        }

        [Fact]
        public void ConnectWithoutSymbolsFileFailsAndTellsTheUser()
        {
            // Deleting first makes sure the symbols file is absent, whatever an earlier test left
            // behind.
            File.Delete(Files.Symbols);
            SldWorks App = new() { IActiveDoc2 = new DrawingDoc() };
            DiffTool.Application AddIn = new();

            Assert.False(AddIn.ConnectToSW(App, 7));
            // The message nests the GetSymbols error code inside the error code of the Application
            // that called it.
            Assert.Equal(["DiffTool.Application error code 0x13: DiffTool.Application.GetSymbols error code 0x1: " +
                "Failed to locate symbols file."], App.Messages);
            // Disconnecting still succeeds after a failed connect.
            Assert.True(AddIn.DisconnectFromSW());
        }
    }
}
