// The host's part, played with the stand-in host: open a small drawing, load the add-in, show the
// menu items with the states that their enable callbacks return, then unload the add-in.
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

DrawingDoc Drawing = new() { PathName = "Bracket.SLDDRW" };
Sheet Sheet1 = Drawing.AddSheet("Sheet1");
View Front = Sheet1.AddView("Drawing View1", 6);
Note Text = new();
Front.Add(new Annotation(swAnnotationType_e.swNote, "Note1", Text));
Drawing.SelectionManager.Selected.Add((Text, (int)swSelectType_e.swSelNOTES));
SldWorks App = new() { IActiveDoc2 = Drawing };

DiffTool.Application AddIn = new();
Console.WriteLine($"ConnectToSW: {AddIn.ConnectToSW(App, 1)}");
foreach (MenuItem Item in App.MenuItems)
{
    Console.WriteLine($"menu item  {Item.Name,-45} {Item.Callback,-20} state {App.Invoke(Item.EnableMethod)}");
}
foreach (MenuItem Item in App.PopupItems)
{
    Console.WriteLine($"popup item {Item.Name} for {(swSelectType_e)Item.SelectType,-22} {Item.Callback,-20} state {App.Invoke(Item.EnableMethod)}");
}
foreach (string Message in App.Messages)
{
    Console.WriteLine($"message    {Message}");
}
Console.WriteLine("state: 0 disabled, 1 enabled, 4 hidden");
Console.WriteLine($"DisconnectFromSW: {AddIn.DisconnectFromSW()}");
