using DraftingExtensions;
using Microsoft.Win32;
using SolidWorks.Interop.swconst;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;

namespace DiffTool
{
    [ComVisible(true)]
    [Guid("0938E6C5-FB8F-4A57-AE22-690CA8C84845")]
    public partial class Application: SolidWorks.Interop.swpublished.ISwAddin
    {
        private int _Cookie;
        private UserInterface _UI;
        /// <summary>
        /// An instance of SolidWorks.
        /// </summary>
        public SolidWorks.Interop.sldworks.SldWorks App;
        /// <summary>
        /// The license client.
        /// </summary>
        public DraftingExtensions.License LicenseInstance;
        /// <summary>
        /// An instance of <see cref="SymbolFormatter"/>.
        /// </summary>
        public static Dictionary<string, SymbolFormatter> Formatter;
        /// <summary>
        /// A global table of summary instances.
        /// </summary>
        public static Dictionary<string, SummaryInstance> SummaryInstances;
        /// <summary>
        /// Traverses and handles annotations in a view.
        /// </summary>
        /// <param name="Objects">A dictionary of object data.</param>
        /// <param name="TitleBlockNotes">A list of names of notes that were added by a title block.</param>
        /// <param name="ViewReference">A reference to a view.</param>
        /// <param name="SheetName">The name of the currently active sheet.</param>
        /// <returns>A dictionary of object data.</returns>
        /// <exception cref="ApplicationDefinedException">Thrown when an exception is encountered.</exception>
        private Dictionary<string, DrawingObject> GetView(Dictionary<string, DrawingObject> Objects, List<string> TitleBlockNotes,
            SolidWorks.Interop.sldworks.View ViewReference, string SheetName)
        {
            // Object keys must be the same on every run, because saved and current states are
            // matched by key alone.
            string ID = ViewReference.GetName2();
            // The first view returned for a sheet is named after the sheet itself. Suffixing "
            // view" keeps its key apart from the Sheet entry stored under the bare sheet name.
            if (ID == SheetName)
            {
                ID += " view";
            }
            else
            {
                // Other views are prefixed with the sheet name, so views with equal names on
                // different sheets get different keys.
                ID = $"{SheetName} {ID}";
            }
            // TryAdd keeps the first entry when a key repeats and does not throw.
            Objects.TryAdd(ID, new View(ViewReference, SheetName));
            // Get all of the annotations owned by this view.
            object[] Annotations = ViewReference.GetAnnotations();
            // A null array means the view owns no annotations, so the view entry is kept and
            // nothing else is added.
            if (Annotations == null)
            {
                // No annotations were found in this view. Exit the function.
                return Objects;
            }
            for (int i = 0; i < Annotations.Length; i++)
            {
                // The cast succeeds on a null element, so the null check below is what catches a
                // missing reference.
                SolidWorks.Interop.sldworks.Annotation AnnotationReference = (SolidWorks.Interop.sldworks.Annotation)Annotations[i];
                if (AnnotationReference == null)
                {
                    // The data model has failed to provide a reference to the annotation.
                    throw new ApplicationDefinedException("DiffTool.Application.GetView error code 0x1: Failed to get annotation.");
                }
                ID = AnnotationReference.GetName();
                // Only dimensions whose names still match the RD-plus-digits pattern are renamed;
                // other annotation types keep whatever name they have, so their keys are only as
                // stable as their names.
                if(AnnotationReference.GetType() == (int)swAnnotationType_e.swDisplayDimension && !IsIDPersistant(ID))
                {
                    // If the target ID is a null ID (RD followed by digits), generate a new random ID.
                    if(!AnnotationReference.SetName("DimID" + GenerateInstanceID(8)))
                    {
                        throw new ApplicationDefinedException("DiffTool.Application.GetView error code 0x2: Failed to set annotation name.");
                    }
                    // The name is read back rather than reusing the string passed to SetName, so
                    // the key is whatever the document actually stored.
                    ID = AnnotationReference.GetName();
                }
                if (string.IsNullOrEmpty(ID))
                {
                    // The annotation does not have a valid name.
                    throw new ApplicationDefinedException("DiffTool.Application.GetView error code 0x3: Annotation name is null or empty.");
                }
                // The first annotation seen under a name wins. Later ones with the same name are
                // not stored.
                if (!Objects.ContainsKey(ID))
                {
                    // Resolve may return null, and an annotation it cannot handle is then left out
                    // of the state. Membership in TitleBlockNotes is decided by name, so any
                    // annotation named like a title block note is flagged.
                    DrawingObject ObjectReference = Annotation.Resolve(App, AnnotationReference, TitleBlockNotes.Contains(ID), SheetName);
                    if (ObjectReference != null)
                    {
                        Objects.Add(ID, ObjectReference);
                    }
                }
                else if (AnnotationReference.OwnerType != (int)swAnnotationOwner_e.swAnnotationOwner_DrawingView)
                {
                    // The annotation was already in the hash table.
                    App.SendMsgToUser2($"Found annotation with duplicate name \"{ID}\" on {SheetName}.", (int)swMessageBoxIcon_e.swMbWarning,
                        (int)swMessageBoxBtn_e.swMbOk);
                }
            }
            // The same dictionary that was passed in is returned, so callers can chain calls on
            // it.
            return Objects;
        }
        /// <summary>
        /// Retrieves the annotation reference from the selected object. It is assumed that the object is an annotation.
        /// </summary>
        /// <param name="SelectedObject">A selected annotation cast as an object.</param>
        /// <param name="SelectedObjectType">An instance of <see cref="SolidWorks.Interop.swconst.swSelectType_e"/>.</param>
        /// <param name="AnnotationReference">A reference to an annotation.</param>
        private static void GetAnnotation(object SelectedObject, int SelectedObjectType, out SolidWorks.Interop.sldworks.Annotation AnnotationReference)
        {
            // Each supported selection type is cast to its own interface to reach GetAnnotation.
            // The set of cases should match the popup menu items registered in ConnectToSW.
            switch ((swSelectType_e)SelectedObjectType)
            {
                // DatumTargetSym
                case swSelectType_e.swSelDTMTARGS:
                    {
                        SolidWorks.Interop.sldworks.DatumTargetSym ObjectReference = (SolidWorks.Interop.sldworks.DatumTargetSym)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // DowelSymbol
                case swSelectType_e.swSelDOWELSYMS:
                    {
                        SolidWorks.Interop.sldworks.DowelSymbol ObjectReference = (SolidWorks.Interop.sldworks.DowelSymbol)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // WeldSymbol
                case swSelectType_e.swSelWELDS:
                    {
                        SolidWorks.Interop.sldworks.WeldSymbol ObjectReference = (SolidWorks.Interop.sldworks.WeldSymbol)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // WeldBead
                case swSelectType_e.swSelWELDBEADS:
                    {
                        SolidWorks.Interop.sldworks.WeldBead ObjectReference = (SolidWorks.Interop.sldworks.WeldBead)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // Revision Cloud
                case swSelectType_e.swSelREVISIONCLOUDS:
                    {
                        SolidWorks.Interop.sldworks.RevisionCloud ObjectReference = (SolidWorks.Interop.sldworks.RevisionCloud)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // Notes
                case swSelectType_e.swSelNOTES:
                    {
                        SolidWorks.Interop.sldworks.Note ObjectReference = (SolidWorks.Interop.sldworks.Note)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // Surface Finish
                case swSelectType_e.swSelSFSYMBOLS:
                    {
                        SolidWorks.Interop.sldworks.SFSymbol ObjectReference = (SolidWorks.Interop.sldworks.SFSymbol)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // GTol
                case swSelectType_e.swSelGTOLS:
                    {
                        SolidWorks.Interop.sldworks.Gtol ObjectReference = (SolidWorks.Interop.sldworks.Gtol)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // Datum Tag
                case swSelectType_e.swSelDATUMTAGS:
                    {
                        SolidWorks.Interop.sldworks.DatumTag ObjectReference = (SolidWorks.Interop.sldworks.DatumTag)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // Dimension
                case swSelectType_e.swSelDIMENSIONS:
                    {
                        SolidWorks.Interop.sldworks.DisplayDimension ObjectReference = (SolidWorks.Interop.sldworks.DisplayDimension)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // Center Line
                case swSelectType_e.swSelCENTERLINES:
                    {
                        SolidWorks.Interop.sldworks.ICenterLine ObjectReference = (SolidWorks.Interop.sldworks.ICenterLine)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // Table
                case swSelectType_e.swSelANNOTATIONTABLES:
                    {
                        SolidWorks.Interop.sldworks.TableAnnotation ObjectReference = (SolidWorks.Interop.sldworks.TableAnnotation)SelectedObject;
                        AnnotationReference = ObjectReference.GetAnnotation();
                        return;
                    }
                // Unlisted types give a null annotation, and callers must check for that before
                // using it.
                default:
                    // The selection set is reporting an unusable type.
                    AnnotationReference = null;
                    return;
            }
        }
        /// <summary>
        /// Checks if the name of an object is a null name.
        /// </summary>
        /// <param name="Name">The name of an object.</param>
        /// <returns>True if the object has a persistant name.</returns>
        private static bool IsIDPersistant(string Name)
        {
            // Only names that are exactly "RD" followed by one or more digits count as
            // non-persistent. Examples: "RD12" gives false, while "RD", "RDx1" and "Note1" give
            // true. A two-character name like "RD" returns true here because of this length check.
            if(Name.Length < 3)
            {
                return true;
            }
            if(Name[0] != 'R')
            {
                return true;
            }
            if (Name[1] != 'D')
            {
                return true;
            }
            for(int i = 2; i < Name.Length; i++)
            {
                // char.IsNumber also accepts Unicode numeric characters, not only the ASCII digits
                // 0 through 9.
                if (!char.IsNumber(Name[i]))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the names of title block notes.
        /// </summary>
        /// <param name="TitleBlockNotes">An array of title block notes cast as objects.</param>
        /// <param name="TitleBlockNoteNames">A list of title block names.</param>
        private static void GetTitleBlockNoteNames(object[] TitleBlockNotes, List<string> TitleBlockNoteNames)
        {
            // A null element in the array is assigned to the loop variable without an error, so
            // this null check does run.
            foreach (SolidWorks.Interop.sldworks.Note NoteReference in TitleBlockNotes)
            {
                if (NoteReference == null)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.GetTitleBlockNoteNames" +
                        " error code 0x1: Failed to get title block note.");
                }
                string Name = ((SolidWorks.Interop.sldworks.Annotation)NoteReference.GetAnnotation()).GetName();
                // The list is shared by all sheets, so names repeated across title blocks are
                // stored once.
                if (!TitleBlockNoteNames.Contains(Name))
                {
                    TitleBlockNoteNames.Add(Name);
                }
            }
        } 
        /// <summary>
        /// Gets all of the instances of a block definition.
        /// </summary>
        /// <param name="BlockDefinitions">An array of block definitions stored as an object.</param>
        /// <param name="Objects">A dictionary of object data.</param>
        /// <param name="SheetName">The name of the currently active sheet.</param>
        /// <exception cref="ApplicationDefinedException">Thrown when an exception is encountered.</exception>
        public void GetBlockInstances(object[] BlockDefinitions, Dictionary<string, DrawingObject> Objects,
            string SheetName)
        {
            foreach (SolidWorks.Interop.sldworks.SketchBlockDefinition BlockDefinition in BlockDefinitions)
            {
                // A null array means the definition has no instances, and the loop moves on to the
                // next definition.
                object[] Instances = BlockDefinition.GetInstances();
                if (Instances == null)
                {
                    // No instances were found.
                    continue;
                }
                foreach (SolidWorks.Interop.sldworks.SketchBlockInstance InstanceReference in Instances)
                {
                    if (InstanceReference == null)
                    {
                        // No reference was found. This should never happen.
                        App.SendMsgToUser2("Failed to get block instance.",
                            (int)swMessageBoxIcon_e.swMbWarning, (int)swMessageBoxBtn_e.swMbOk);
                    }
                    else
                    {
                        // Block instances are keyed by their bare name with no sheet prefix. If
                        // the same name is seen again on a later sheet, only the first entry is
                        // kept.
                        Objects.TryAdd(InstanceReference.Name, new BlockInstance(InstanceReference, SheetName));
                    }
                }
            }
        }
        /// <summary>
        /// Traverses the state of the current drawing recursively.
        /// </summary>
        /// <returns>A dictionary containing the state of the drawing.</returns>
        /// <exception cref="ApplicationDefinedException">Thrown when an exception is encountered.</exception>
        private Dictionary<string, DrawingObject> GetState()
        {
            // This assumes the active document is a drawing. The cast fails for any other document
            // type.
            SolidWorks.Interop.sldworks.ModelDoc2 ModelReference = App.IActiveDoc2;
            SolidWorks.Interop.sldworks.DrawingDoc DrawingReference = (SolidWorks.Interop.sldworks.DrawingDoc)ModelReference;
            SolidWorks.Interop.sldworks.SketchManager SketchManagerReference = ModelReference.SketchManager;
            Dictionary<string, DrawingObject> Objects = new Dictionary<string, DrawingObject>();
            List<string> TitleBlockNotes = new List<string>();
            string[] SheetNames = (string[])DrawingReference.GetSheetNames();
            // The sheet that was active on entry is captured first so it can be restored after the
            // loop changes the active sheet.
            SolidWorks.Interop.sldworks.Sheet CurrentSheetReference = (SolidWorks.Interop.sldworks.Sheet)DrawingReference.GetCurrentSheet();
            foreach (string SheetName in SheetNames)
            {
                SolidWorks.Interop.sldworks.Sheet SheetReference = DrawingReference.Sheet[SheetName];
                // Currently only annotations owned by a sheet or view are supported.
                if (!DrawingReference.ActivateSheet(SheetName))
                {
                    throw new ApplicationDefinedException($"DiffTool.Application.GetState error code 0x1: Failed to " +
                        $"activate {SheetName}.");
                }
                // This check allows the user to use the add-in on non-layout review sheets.
                if (!Objects.ContainsKey(SheetName))
                {
                    Objects.Add(SheetName, new Sheet(SheetReference));
                }
                // TitleBlockNotes builds up across sheets, so the title block notes of earlier
                // sheets stay flagged on later sheets.
                dynamic TitleBlockReference = SheetReference.TitleBlock;
                if(TitleBlockReference != null)
                {
                    dynamic[] TitleBlockNoteReferences = TitleBlockReference.GetNotes();
                    if(TitleBlockNoteReferences != null)
                    {
                        GetTitleBlockNoteNames(TitleBlockNoteReferences, TitleBlockNotes);
                    }
                }
                // Block definitions are queried through the document's sketch manager on every
                // sheet iteration. GetBlockInstances tags each instance with the sheet being
                // visited.
                dynamic[] BlockDefinitions = SketchManagerReference.GetSketchBlockDefinitions();
                if(BlockDefinitions != null)
                {
                    GetBlockInstances(BlockDefinitions, Objects, SheetName);
                }
                // The first view is processed separately from SheetReference.GetViews(). Its key
                // gets the " view" suffix, as described in GetView.
                SolidWorks.Interop.sldworks.View ViewReference = DrawingReference.GetFirstView();
                Objects = GetView(Objects, TitleBlockNotes, ViewReference, SheetName);
                dynamic[] Views = SheetReference.GetViews();
                // Unlike the annotation and block queries, a null view array is treated as an
                // error and stops the snapshot.
                if(Views == null)
                {
                    throw new ApplicationDefinedException($"DiffTool.Application.GetState error code 0x2: Failed to " +
                        $"get views in {SheetName}.");
                }
                for (int j = 0; j < Views.Length; j++)
                {
                    ViewReference = Views[j];
                    if(ViewReference == null)
                    {
                        throw new ApplicationDefinedException($"DiffTool.Application.GetState error code 0x3: Failed to " +
                            $"get view in {SheetName}.");
                    }
                    Objects = GetView(Objects, TitleBlockNotes, ViewReference, SheetName);
                }
            }
            // The original active sheet is restored so the user ends up where they started. Any
            // exception thrown earlier skips this restore.
            if (!DrawingReference.ActivateSheet(CurrentSheetReference.GetName()))
            {
                throw new ApplicationDefinedException($"DiffTool.Application.GetState error code 0x4: Failed to " +
                    $"activate {CurrentSheetReference.GetName()}.");
            }
            return Objects;
        }
        /// <summary>
        /// Compare the saved state to the checked out state of the drawing.
        /// </summary>
        /// <param name="IsVerbose">If true, output will be verbose.</param>
        private void CompareStates(bool IsVerbose)
        {
            try
            {
                // Get a reference to the state.
                string DrawingName = Path.GetFileNameWithoutExtension(App.IActiveDoc2.GetPathName());
                // The saved state file path is built from the drawing's file name only. Two
                // drawings with the same name in different folders share one state file and one
                // changes file.
                string SubDirectory = "\\Drafting Extensions\\SolidWorks\\Diff Tool";
                string RootDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string FilePath = $"{RootDirectory}{SubDirectory}\\States\\{DrawingName}.json";
                if (!File.Exists(FilePath))
                {
                    App.SendMsgToUser2("Failed to find drawing state file. Please run the save state command first.",
                        (int)swMessageBoxIcon_e.swMbWarning, (int)swMessageBoxBtn_e.swMbOk);
                    return;
                }
                JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };
                // Make sure the target properties are deserialized properly.
                Options.Converters.Add(new InferredTypesConverter());
                Options.Converters.Add(new DoubleConverter());
                // SummaryInstances is a static table that is reset on every compare. The Compare
                // calls below are expected to fill it.
                SummaryInstances = new Dictionary<string, SummaryInstance>();
                Dictionary<string, DrawingObject> OldFormattedObjects = JsonSerializer.Deserialize<Dictionary<string, DrawingObject>>
                    (File.ReadAllText(FilePath), Options);
                string Changelog = string.Empty;
                Dictionary<string, DiffObject> Changes = new Dictionary<string, DiffObject>();
                // The current state is read after the saved file is loaded, so a missing or
                // unreadable file stops the compare before any sheet is activated.
                Dictionary<string, DrawingObject> NewFormattedObjects = GetState();
                foreach(KeyValuePair<string, DrawingObject> NewFormattedObject in NewFormattedObjects)
                {
                    if (!OldFormattedObjects.ContainsKey(NewFormattedObject.Key))
                    {
                        // This object has been added to the drawing and should be added to the changelog.
                        DiffObject ObjectChanges = DiffObject.GetNewObjectChanges(NewFormattedObject.Value, 
                            NewFormattedObject.Key, "Added");
                        Changes.Add(NewFormattedObject.Key, ObjectChanges);
                    }
                    else
                    {
                        // This object exists in both states and should be checked for changes.
                        DiffObject ObjectChanges = NewFormattedObject.Value.Compare(OldFormattedObjects[NewFormattedObject.Key],
                            NewFormattedObject.Key, IsVerbose);
                        // An object only counts as changed when Compare returns a non-empty
                        // Changes string.
                        if(ObjectChanges.Changes != string.Empty)
                        {
                            Changes.Add(NewFormattedObject.Key, ObjectChanges);
                            Changelog += " " + ObjectChanges.Changes;
                        }
                    }
                }
                // Make sure all removed objects are caught.
                foreach (KeyValuePair<string, DrawingObject> OldFormattedObject in OldFormattedObjects)
                {
                    if (!NewFormattedObjects.ContainsKey(OldFormattedObject.Key))
                    {
                        // This object has been removed from the drawing and should be added to the changelog.
                        DiffObject ObjectChanges = DiffObject.GetNewObjectChanges(OldFormattedObject.Value,
                            OldFormattedObject.Key, "Removed");
                        Changes.Add(OldFormattedObject.Key, ObjectChanges);
                    }
                }
                // Add in summary instances to the changelog.
                foreach(KeyValuePair<string, SummaryInstance> SummaryInstance in SummaryInstances)
                {
                    // A count of one uses the Replacement word as it is. Otherwise "es" is added
                    // after a trailing s, x, ch or sh and "s" in all other cases. Example: "note"
                    // becomes "notes" and "box" becomes "boxes".
                    if(SummaryInstance.Value.Occurrences == 1)
                    {
                        Changelog += " " + SummaryInstance.Value.FormatString.Replace("%s", 
                            SummaryInstance.Value.Replacement);
                    }
                    else if (!new[] { "s", "x", "ch", "sh" }.Any(SummaryInstance.Value.Replacement.EndsWith))
                    {
                        Changelog += " " + SummaryInstance.Value.FormatString.Replace("%s", 
                            SummaryInstance.Value.Replacement + "s");
                    }
                    else
                    {
                        Changelog += " " + SummaryInstance.Value.FormatString.Replace("%s", 
                            SummaryInstance.Value.Replacement + "es");
                    }
                }
                // Every piece is added with a leading space, so trimming only the front removes
                // the first separator.
                Changelog = Changelog.TrimStart();
                FilePath = $"{RootDirectory}{SubDirectory}\\Changes\\{DrawingName}.json";
                // The changes file is written even when nothing changed, replacing any earlier
                // result. The folders used here are assumed to exist, because nothing creates
                // them.
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Changes, Options));
                // The dialog only reflects the clipboard text. Objects that were only added or
                // removed still count as "No changes found!" here.
                if (Changelog == string.Empty)
                {
                    App.SendMsgToUser2("No changes found!", (int)swMessageBoxIcon_e.swMbInformation,
                        (int)swMessageBoxBtn_e.swMbOk);
                }
                else
                {
                    // Copy the changelog stream to the clipboard and exit the routine.
                    Clipboard.SetData(DataFormats.UnicodeText, Changelog);
                    App.SendMsgToUser2("Changes copied to clipboard!", (int)swMessageBoxIcon_e.swMbInformation,
                        (int)swMessageBoxBtn_e.swMbOk);
                }
            }
            catch(Exception Ex)
            {
                Utility.DisplayMessage(App, Ex, "DiffTool.Application.CompareStates error code 0x1");
            }
        }
        /// <summary>
        /// Saves the current state of the drawing.
        /// </summary>
        public void SaveState()
        {
            try
            {
                string Name = App.IActiveDoc2.GetPathName();
                JsonSerializerOptions Options = new JsonSerializerOptions() { WriteIndented = true };
                // Make sure the target properties are serialized properly.
                Options.Converters.Add(new InferredTypesConverter());
                Options.Converters.Add(new DoubleConverter());
                // GetState runs before the file is written, so a failed traversal leaves the
                // previous saved state unchanged.
                string State = JsonSerializer.Serialize(GetState(), Options);
                string SubDirectory = $"\\Drafting Extensions\\SolidWorks\\Diff Tool\\States\\{Path.GetFileNameWithoutExtension(Name)}.json";
                File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    + SubDirectory, State);
                App.SendMsgToUser2("Successfully saved state!", (int)swMessageBoxIcon_e.swMbInformation,
                    (int)swMessageBoxBtn_e.swMbOk);
            }
            catch (Exception Ex) 
            {
                Utility.DisplayMessage(App, Ex, "DiffTool.Application.SaveState error code 0x1");
            }
        }
        /// <summary>
        /// Registers the program as an add-in.
        /// </summary>
        /// <param name="t">The type to register.</param>
        [ComRegisterFunction()]
        private static void ComRegister(Type t)
        {
            try
            {
                // The {0:b} format puts the GUID inside braces, which is the key form the host
                // uses to list add-ins.
                string Name = string.Format(@"SOFTWARE\SolidWorks\AddIns\{0:b}", t.GUID);
                // Writing under HKLM requires administrator rights. Failures are only written to
                // the console and are not rethrown.
                using RegistryKey Key = Registry.LocalMachine.CreateSubKey(Name);
                // The default value of 1 tells the host to load the add-in at startup.
                Key.SetValue(null, 1);
                Key.SetValue("Title", "Diff Tool");
                Key.SetValue("Description", "An add-in for documenting differences between drawing states.");
            }
            catch
            {
                Console.WriteLine("DiffTool.Application.ComRegister error code 0x1: Failed to register add-in.");
            }
        }
        /// <summary>
        /// Unregisters the program as an add-in.
        /// </summary>
        /// <param name="t">The type to unregister.</param>
        [ComUnregisterFunction()]
        private static void ComUnregister(Type t)
        {
            try
            {
                string Name = string.Format(@"SOFTWARE\SolidWorks\AddIns\{0:b}", t.GUID);
                Registry.LocalMachine.DeleteSubKeyTree(Name);
            }
            catch
            {
                Console.WriteLine("DiffTool.Application.ComUnregister error code 0x1: Failed to unregister add-in.");
            }
        }
        /// <summary>
        /// Outputs the drawing state in a delimited changelog. Additional information is provided in the changelog if possible.
        /// </summary>
        public void VerboseOutput()
        {
            CompareStates(true);
        }
        /// <summary>
        /// Outputs the drawing state in a delimited changelog. Additional information is not provided in the changelog.
        /// </summary>
        public void CondensedOutput()
        {
            CompareStates(false);
        }
        /// <summary>
        /// Displays the user interface.
        /// </summary>
        public void DisplayUserInterface()
        {
            try
            {
                SolidWorks.Interop.sldworks.SelectionMgr SelectionMgr = App.IActiveDoc2.SelectionManager;
                // Only the first selected item is used. PreventMultipleSelection hides the menu
                // item when more than one item is selected.
                dynamic SelectedObject = SelectionMgr.GetSelectedObject6(1, -1);
                int SelectionType = SelectionMgr.GetSelectedObjectType3(1, -1);
                switch((swSelectType_e)SelectionType)
                {
                    // SketchBlockInstance
                    case swSelectType_e.swSelSUBSKETCHINST:
                        {
                            SolidWorks.Interop.sldworks.SketchBlockInstance InstanceReference = SelectedObject;
                            _UI = new UserInterface(App, LicenseInstance, null, InstanceReference, 
                                InstanceReference.Name);
                            break;
                        }
                    default:
                        {
                            // Any type that supports the GetTextFormat method will call this branch.
                            GetAnnotation(SelectedObject, SelectionType, out SolidWorks.Interop.sldworks.Annotation AnnotationReference);
                            // An unsupported selection type gives a null annotation, and calling
                            // GetName on it throws. The exception is caught below and shown to the
                            // user.
                            _UI = new UserInterface(App, LicenseInstance, AnnotationReference, null, AnnotationReference.GetName());
                        }
                    break;
                }
                _UI.Show();
            }
            catch(Exception Ex)
            {
                Utility.DisplayMessage(App, Ex, "DiffTool.Application.DisplayUserInterface error code 0x1");
            }
        }
        /// <summary>
        /// Checks if the license is valid.
        /// </summary>
        /// <returns>1 if the license is connected, otherwise 0.</returns>
        public int IsConnected()
        {
            if (!LicenseInstance.IsConnected())
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Prevents multiple selection for annotations that will cause runtime errors.
        /// </summary>
        /// <returns>0 if disabled, 1 if enabled, 4 if hidden.</returns>
        public int PreventMultipleSelection()
        {
            SolidWorks.Interop.sldworks.SelectionMgr SelectionMgr = App.IActiveDoc2.SelectionManager;
            if (SelectionMgr.GetSelectedObjectCount2(-1) > 1)
            {
                // The add-in callback return codes used here are 0 for disabled, 1 for enabled and
                // 4 for hidden. Selecting more than one item hides the popup menu item regardless
                // of the license.
                return 4;
            }
            if (!LicenseInstance.IsConnected())
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Connects the add-in to SolidWorks and adds the necessary commands.
        /// </summary>
        /// <param name="Handle">An instance of a SolidWorks Application.</param>
        /// <param name="Cookie">An instance of an add-in ID.</param>
        public bool ConnectToSW(object Handle, int Cookie)
        {
            try
            {
                App = (SolidWorks.Interop.sldworks.SldWorks)Handle;
                _Cookie = Cookie;
                // The callback info must be set before menu items are added, because the items
                // call methods on this object by name.
                if (!App.SetAddinCallbackInfo2(0, this, _Cookie))
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x1: Failed to set add-in callback.");
                }
                // "@" separates a menu item from its parent, so "Diff Tool@&Tools" places the menu
                // under Tools. The final argument is the menu's position.
                if (App.AddMenu((int)swDocumentTypes_e.swDocDRAWING, 
                    "Diff Tool@&Tools", 15) == 0)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x2: Failed to add menu.");
                }
                if (!App.AddMenuItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, "Save State@Diff Tool", 
                    0, 
                    nameof(SaveState),
                    nameof(IsConnected),
                    "Saves the current drawing state.", null))
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x3: Failed to add menu item.");
                }
                if (!App.AddMenuItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, 
                    "Condensed Output@Compare States@Diff Tool",
                    0, nameof(CondensedOutput),
                    nameof(IsConnected),
                    "Compares the current drawing state to the saved drawing state and copies a simplified changelog to the clipboard.", null))
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x4: Failed to add menu item.");
                }
                if (!App.AddMenuItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie,
                    "Verbose Output@Compare States@Diff Tool",
                    0, nameof(VerboseOutput),
                    nameof(IsConnected),
                    "Compares the current drawing state to the saved drawing state and " +
                    "copies a verbose changelog to the clipboard.", null))
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x5: Failed to add menu item.");
                }
                // SketchBlockInstance.
                if(App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelSUBSKETCHINST, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection), 
                    "Gets or sets the block instance name.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x6: Failed to add menu item.");
                }
                // Revision Cloud.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelREVISIONCLOUDS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x7: Failed to add menu item.");
                }
                // DatumTargetSym.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelDTMTARGS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x8: Failed to add menu item.");
                }
                // WeldBead.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e 
                .swSelWELDBEADS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x9: Failed to add menu item.");
                }
                // WeldSymbol.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelWELDS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0xA: Failed to add menu item.");
                }
                // DowelSymbol.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie,
                    (int)swSelectType_e.swSelDOWELSYMS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0xB: Failed to add menu item.");
                }
                // CenterLine.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, 
                    (int)swSelectType_e.swSelCENTERLINES, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0xC: Failed to add menu item.");
                }
                // DatumTag.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelDATUMTAGS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0xD: Failed to add menu item.");
                }
                // SmartDimension.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelDIMENSIONS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0xE: Failed to add menu item.");
                }
                // Gtol.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelGTOLS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0xF: Failed to add menu item.");
                }
                // Surface Finish.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelSFSYMBOLS, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x10: Failed to add menu item.");
                }
                // Table.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelANNOTATIONTABLES, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x11: Failed to add menu item.");
                }
                // Note.
                if (App.AddMenuPopupItem3((int)swDocumentTypes_e.swDocDRAWING, _Cookie, (int)swSelectType_e.swSelNOTES, "Name",
                    nameof(DisplayUserInterface), nameof(PreventMultipleSelection),
                    "Gets or sets the name of any supported annotation.", null) == -1)
                {
                    throw new ApplicationDefinedException("DiffTool.Application.ConnectToSW error code 0x12: Failed to add menu item.");
                }
                // The symbols and license files live in the same shared folder as the state files.
                string SubDirectory = "\\Drafting Extensions\\SolidWorks\\Diff Tool\\";
                string Root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + SubDirectory;
                LicenseInstance = new DraftingExtensions.License(App, "DiffTool", "solidworks_diff_tool", Root + "License.json");
                // Symbols are loaded before the license connects. A missing symbols file throws
                // and the add-in reports that it failed to load.
                GetSymbols(Root + "Symbols.json");
                LicenseInstance.Connect();
                return true;
            }
            catch (Exception Ex)
            {
                Utility.DisplayMessage(App,Ex, "DiffTool.Application error code 0x13");
                return false;
            }
        }
        /// <summary>
        /// Disconnects the add-in from SolidWorks.
        /// </summary>
        public bool DisconnectFromSW()
        {
            if (LicenseInstance.IsConnected())
            {
                // Disconnect runs on a worker thread and is waited on. This keeps the add-in from
                // unloading before the disconnect finishes.
                Task.Factory.StartNew(() => LicenseInstance.Disconnect()).Wait();
            }
            // A forced collection releases the COM references this object holds so the host can
            // unload the add-in.
            GC.Collect();
            return true;
        }
        /// <summary>
        /// Generates a random instance ID.
        /// </summary>
        /// <param name="Digits">The number of digits the ID should have.</param>
        /// <returns>An instances ID.</returns>
        public static string GenerateInstanceID(int Digits)
        {
            // Lengths outside the range 1 to 64 return an empty string. The caller then sets a
            // name of "DimID" with no digits.
            if (Digits <= 0 || Digits > 64)
            {
                return string.Empty;
            }
            // A new Random is created on every call. Next(0,10) has an exclusive upper bound, so
            // each digit is from 0 to 9.
            Random RNG = new Random();
            string ID = string.Empty;
            for (int i = 0; i < Digits; i++)
            {
                ID += RNG.Next(0,10).ToString();
            }
            return ID;
        }
        /// <summary>
        /// Converts a string to UTF-16.
        /// </summary>
        /// <param name="Text">The string to convert.</param>
        /// <returns>A UTF-16 string.</returns>
        public static string FormatString(string Text)
        {
            // Replacements are applied in dictionary order, so a later symbol can rewrite text
            // produced by an earlier one.
            foreach (KeyValuePair<string,SymbolFormatter> Symbol in Formatter)
            {
                foreach (KeyValuePair<string, string[]> Replace in Symbol.Value.Symbols)
                {
                    // Each symbol entry must hold exactly two strings, read by StringType.UTF16
                    // and StringType.ASCII. Any other length throws before any more replacements
                    // are made.
                    if(Replace.Value.Length != 2)
                    {
                        throw new ApplicationDefinedException("DiffTool.Application.FormatString error code 0x1: " +
                            "Invalid length.");
                    }
                    // The ASCII form is used whenever UTF-16 is turned off or the UTF-16 form is
                    // empty.
                    if (Symbol.Value.UseUTF16Symbols && Replace.Value[(int)StringType.UTF16] != string.Empty)
                    {
                        Text = Text.Replace(Replace.Key, Replace.Value[(int)StringType.UTF16]);
                    }
                    else
                    {
                        Text = Text.Replace(Replace.Key, Replace.Value[(int)StringType.ASCII]);
                    }
                }
            }
            // The space-prefixed forms are replaced first so that a line break after a space does
            // not become a double space. Example: "A \r\nB" becomes "A B". A line break with no
            // space before it is replaced by one space.
            Text = Text.Replace(" \r\n", " ");
            Text = Text.Replace("\r\n", " ");
            Text = Text.Replace(" \r", " ");
            Text = Text.Replace("\r", " ");
            Text = Text.Replace(" \n", " ");
            Text = Text.Replace("\n", " ");
            return Text;
        }
        /// <summary>
        /// Deserializes symbols from a JSON file.
        /// </summary>
        /// <param name="Path">The path to the symbols file.</param>
        /// <exception cref="ApplicationDefinedException">Thrown when the path is not valid.</exception>
        public static void GetSymbols(string Path)
        {
            if (!File.Exists(Path))
            {
                throw new ApplicationDefinedException($"DiffTool.Application.GetSymbols error code 0x1: Failed to locate " +
                    $"symbols file.");
            }
            // Deserialize returns null for a JSON literal null. FormatString and UsesUTF16Symbols
            // would then throw on their first use.
            Formatter = JsonSerializer.Deserialize<Dictionary<string, SymbolFormatter>>
                (File.ReadAllText(Path));
        }
        /// <summary>
        /// Checks if a specific symbol uses UTF-16.
        /// </summary>
        /// <param name="Text">The text to check.</param>
        /// <returns>True if UTF-16 symbols will be used.</returns>
        /// <exception cref="ApplicationDefinedException">Thrown when an exception is encountered.</exception>
        public static bool UsesUTF16Symbols(string Text)
        {
            // Intended for use on UniCode strings.
            if (!Formatter.ContainsKey(Text))
            {
                return false;
            }
            if (Formatter[Text].UseUTF16Symbols)
            {
                return true;
            }
            return false;
        }
    }
}
