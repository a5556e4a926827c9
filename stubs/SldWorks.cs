// Stand-in for the CAD host's interop assembly (namespace SolidWorks.Interop.sldworks): the host
// itself is not rebuilt. These classes hold a drawing's state, set by the tests and the example,
// and answer the calls that the add-in makes from that state.
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// A menu, menu item or popup item that an add-in registered, with its callback names.
    /// </summary>
    public record MenuItem(int DocumentType, int SelectType, string Name, string Callback, string EnableMethod, string Hint);

    /// <summary>
    /// The host application: records what the add-in registers and what it tells the user.
    /// </summary>
    public class SldWorks
    {
        public ModelDoc2 IActiveDoc2 { get; set; }
        public object CallbackObject;
        public List<string> Menus = [];
        public List<MenuItem> MenuItems = [];
        public List<MenuItem> PopupItems = [];
        public List<string> Messages = [];

        public bool SetAddinCallbackInfo2(int ModuleHandle, object CallbackObject, int Cookie)
        {
            this.CallbackObject = CallbackObject;
            return CallbackObject != null;
        }

        /// <summary>
        /// Adds a menu given as "Name@Parent"; returns its 1-based ID.
        /// </summary>
        public int AddMenu(int DocumentType, string Menu, int Position)
        {
            Menus.Add(Menu);
            return Menus.Count;
        }

        /// <summary>
        /// Adds an item given as "Item@Submenu...@Menu"; the last part must name a menu added before.
        /// </summary>
        public bool AddMenuItem3(int DocumentType, int Cookie, string MenuItem, int Position, string CallbackFunction,
            string EnableMethod, string HintString, string BitmapFileName)
        {
            string Menu = MenuItem.Split('@')[^1];
            if (!Menus.Any(M => M.Split('@')[0] == Menu))
            {
                return false;
            }
            MenuItems.Add(new MenuItem(DocumentType, 0, MenuItem, CallbackFunction, EnableMethod, HintString));
            return true;
        }

        /// <summary>
        /// Adds an item to the popup menu of a selection type; returns its index.
        /// </summary>
        public int AddMenuPopupItem3(int DocumentType, int Cookie, int SelectType, string PopupItemName,
            string CallbackFunction, string EnableMethod, string HintString, string CustomNames)
        {
            PopupItems.Add(new MenuItem(DocumentType, SelectType, PopupItemName, CallbackFunction, EnableMethod, HintString));
            return PopupItems.Count - 1;
        }

        /// <summary>
        /// Shows a message; the user can only answer with the buttons given.
        /// </summary>
        public int SendMsgToUser2(string Message, int Icon, int Buttons)
        {
            Messages.Add(Message);
            return Buttons;
        }

        /// <summary>
        /// Calls a callback of the add-in by name, as the host does for menu items and their states.
        /// </summary>
        public object Invoke(string Method)
        {
            return CallbackObject.GetType().GetMethod(Method).Invoke(CallbackObject, null);
        }
    }

    public class ModelDoc2
    {
        public string PathName;
        public ModelDocExtension Extension { get; } = new();
        public SelectionMgr SelectionManager { get; } = new();
        public SketchManager SketchManager { get; } = new();

        public string GetPathName() => PathName;
    }

    /// <summary>
    /// Document settings: integer and toggle preferences by code; an unset one reads as 0 or false.
    /// </summary>
    public class ModelDocExtension
    {
        public Dictionary<int, int> Integers = [];
        public Dictionary<int, bool> Toggles = [];

        public int GetUserPreferenceInteger(int UserPreferenceValue, int UserPreferenceOption) =>
            Integers.GetValueOrDefault(UserPreferenceValue);

        public bool GetUserPreferenceToggle(int UserPreferenceValue, int UserPreferenceOption) =>
            Toggles.GetValueOrDefault(UserPreferenceValue);
    }

    /// <summary>
    /// The selected objects with their selection types, in selection order.
    /// </summary>
    public class SelectionMgr
    {
        public List<(object Object, int Type)> Selected = [];

        public object GetSelectedObject6(int Index, int Mark) => Selected[Index - 1].Object;

        public int GetSelectedObjectType3(int Index, int Mark) => Selected[Index - 1].Type;

        public int GetSelectedObjectCount2(int Mark) => Selected.Count;
    }

    public class DrawingDoc : ModelDoc2
    {
        public List<Sheet> Sheets = [];
        public Sheet ActiveSheet;

        public IReadOnlyDictionary<string, Sheet> Sheet => Sheets.ToDictionary(S => S.Name);

        /// <summary>
        /// Adds a sheet with its own view; the first sheet added is the active one.
        /// </summary>
        public Sheet AddSheet(string Name)
        {
            Sheet NewSheet = new(this, Name);
            Sheets.Add(NewSheet);
            ActiveSheet ??= NewSheet;
            return NewSheet;
        }

        public object GetSheetNames() => Sheets.Select(S => S.Name).ToArray();

        public object GetCurrentSheet() => ActiveSheet;

        public bool ActivateSheet(string Name)
        {
            Sheet Found = Sheets.Find(S => S.Name == Name);
            if (Found == null)
            {
                return false;
            }
            ActiveSheet = Found;
            return true;
        }

        /// <summary>
        /// The first view of the active sheet is the sheet's own view.
        /// </summary>
        public View GetFirstView() => ActiveSheet.SheetView;
    }

    public class Sheet
    {
        public DrawingDoc Document;
        public string Name;
        public int PaperSize;
        public double Width;
        public double Height;
        public string FormatName;
        public string TemplateName;
        public bool SheetFormatVisible { get; set; } = true;
        public dynamic TitleBlock { get; set; }
        public View SheetView;
        public List<View> Views = [];

        public Sheet(DrawingDoc Document, string Name)
        {
            this.Document = Document;
            this.Name = Name;
            SheetView = new View { Name = Name, Type = 1, Sheet = this };
        }

        /// <summary>
        /// Adds a drawing view to the sheet.
        /// </summary>
        public View AddView(string Name, int Type)
        {
            View NewView = new() { Name = Name, Type = Type, Sheet = this };
            Views.Add(NewView);
            return NewView;
        }

        public int GetSize(ref double Width, ref double Height)
        {
            Width = this.Width;
            Height = this.Height;
            return PaperSize;
        }

        public string GetName() => Name;

        public string GetSheetFormatName() => FormatName;

        public string GetTemplateName() => TemplateName;

        /// <summary>
        /// The drawing views of the sheet, without the sheet's own view.
        /// </summary>
        public dynamic GetViews() => Views.ToArray<object>();
    }

    /// <summary>
    /// A title block and the notes that it holds.
    /// </summary>
    public class TitleBlock
    {
        public List<Note> Notes = [];

        public object[] GetNotes() => Notes.Count == 0 ? null : Notes.ToArray<object>();
    }

    public class View
    {
        public Sheet Sheet;
        public string Name;
        public int Type { get; set; }
        public int DisplayMode;
        public string ReferencedConfiguration { get; set; } = "Default";
        public string OrientationName = "*Front";
        public double Angle { get; set; }
        public double ScaleDecimal { get; set; } = 1;
        public bool ModelBreakState;
        public bool Broken;
        public bool Cropped;
        public bool Exploded;
        public bool ModelLoaded = true;
        public bool PerspectiveView;
        public bool Visible = true;
        public bool PositionLocked { get; set; }
        public int UseSheetScale { get; set; } = 1;
        public bool UseParentScale { get; set; }
        public List<Annotation> Annotations = [];

        /// <summary>
        /// Places an annotation in this view; it is owned by the view unless told otherwise.
        /// </summary>
        public Annotation Add(Annotation AnnotationReference)
        {
            AnnotationReference.View = this;
            AnnotationReference.Owner ??= this;
            Annotations.Add(AnnotationReference);
            return AnnotationReference;
        }

        public string GetName2() => Name;

        public object[] GetAnnotations() => Annotations.Count == 0 ? null : Annotations.ToArray<object>();

        public int GetDisplayMode2() => DisplayMode;

        public string GetOrientationName() => OrientationName;

        public bool IsModelBreakState() => ModelBreakState;

        public bool IsBroken() => Broken;

        public bool IsCropped() => Cropped;

        public bool IsExploded() => Exploded;

        public bool IsModelLoaded() => ModelLoaded;

        public bool IsPerspectiveView() => PerspectiveView;

        public bool GetVisible() => Visible;
    }

    public class SketchManager
    {
        public List<SketchBlockDefinition> Definitions = [];

        public dynamic GetSketchBlockDefinitions() => Definitions.Count == 0 ? null : Definitions.ToArray<object>();
    }

    public class SketchBlockDefinition
    {
        public List<SketchBlockInstance> Instances = [];

        /// <summary>
        /// The instances placed on the active sheet.
        /// </summary>
        public object[] GetInstances()
        {
            object[] Placed = Instances.Where(I => I.Sheet == I.Sheet.Document.ActiveSheet).ToArray<object>();
            return Placed.Length == 0 ? null : Placed;
        }
    }

    public class SketchBlockInstance
    {
        public Sheet Sheet;
        public string Name { get; set; }
        public string Layer { get; set; }
        public int Visible { get; set; } = 1;
        public double Scale2 { get; set; } = 1;
    }
}
