using System.Text.Json.Serialization;

namespace DiffTool
{
    /// <summary>
    /// The JSON serializer class uses the JsonDerivedType attributes and the type discriminator "Class"
    /// in order to serialize the derived objects in a DrawingObject List.
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "Class"),
    JsonDerivedType(typeof(Annotation), "Annotation"),
    JsonDerivedType(typeof(BlockInstance), "BlockInstance"),
    JsonDerivedType(typeof(Sheet), "Sheet"),
    JsonDerivedType(typeof(View), "View"),
    JsonDerivedType(typeof(Centerline), "Centerline"),
    JsonDerivedType(typeof(DatumTag), "DatumTag"),
    JsonDerivedType(typeof(DatumTarget), "DatumTarget"),
    JsonDerivedType(typeof(Dimension), "Dimension"),
    JsonDerivedType(typeof(Dowel), "Dowel"),
    JsonDerivedType(typeof(GTOL), "GTOL"),
    JsonDerivedType(typeof(Note), "Note"),
    JsonDerivedType(typeof(RevisionCloud), "RevisionCloud"),
    JsonDerivedType(typeof(SurfaceFinish), "SurfaceFinish"),
    JsonDerivedType(typeof(TableAnnotation), "TableAnnotation"),
    JsonDerivedType(typeof(WeldBead), "WeldBead"),
    JsonDerivedType(typeof(WeldSymbol), "WeldSymbol")]
    public class DrawingObject
    {
        /// <summary>
        /// The serializer needs this constructor. Objects built this way have a null ObjectType
        /// until JSON fills it in.
        /// </summary>
        public DrawingObject() { }

        /// <summary>
        /// If there are visibility states other than Visible, Hidden, and HalfHidden then additional strings will need to be appended to this array.
        /// </summary>
        protected static string[] _ObjectVisibility = ["unknown", "visible", "half hidden", "hidden"];

        /// <summary>
        /// DrawingObject is a constructor which accepts the object type.
        /// </summary>
        /// <param name="ObjectType">The object type.</param>
        public DrawingObject(string ObjectType)
        {
            this.ObjectType = ObjectType;
        }

        /// <summary>
        /// ObjectType stores the type of the drawing object.
        /// </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// Compare calls the virtual Compare function in the base object, which returns a DiffObject. Any members
        /// which need to be compared are then appended to the DiffObject and it is returned.
        /// </summary>
        /// <param name="DrawingObjectReference">The object to compare to.</param>
        /// <param name="Name">The name of the current drawing, sheet, view, etc. This name is used as a basic identifier
        /// to specify which objects have differences. Ex. Sheet1 Top Note1, etc.</param>
        /// <param name="IsVerbose">Indicates if the verbose output Flag (-v) was set.</param>
        public virtual DiffObject Compare(DrawingObject DrawingObjectReference, string Name, bool IsVerbose) { return null; }
    }
}
