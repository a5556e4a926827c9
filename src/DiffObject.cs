/*
 * Gathers the change sentences for one object. GetNewObjectChanges gives a single sentence for an
 * added or removed object, and the Add methods collect per-member Diff reports, appending their
 * text with single spaces.
 */
using System.Collections.Generic;

namespace DiffTool;

public class DiffObject
{
    /// <summary>
    /// Only a State of "Added" takes "to"; any other state takes "from". Sheets give "{State}
    /// {Name}." and views name their sheet, and neither is counted in SummaryInstances.
    /// </summary>
    public static DiffObject GetNewObjectChanges(DrawingObject DrawingObjectReference, string Name, string State)
    {
        Name = Diff.SelectName(Name, DrawingObjectReference.ObjectType);

        if (DrawingObjectReference.ObjectType == "sheet")
            return new(DrawingObjectReference.ObjectType, State + " " + Name + ".");

        string Preposition = State == "Added" ? "to" : "from";

        if (DrawingObjectReference.ObjectType == "view")
        {
            // The ObjectType string decides the concrete type, so a mismatched type string throws
            // InvalidCastException.
            View ViewReference = (View)DrawingObjectReference;
            return new(DrawingObjectReference.ObjectType, $"{State} {Name} {Preposition} {ViewReference.SheetName}.");
        }

        if (DrawingObjectReference.ObjectType == "block instance")
        {
            BlockInstance BlockInstanceReference = (BlockInstance)DrawingObjectReference;
            string Identifier = $"{State} {Name} {Preposition} {BlockInstanceReference.SheetName}.";

            // A repeated sentence raises Occurrences instead of adding an entry. The stored
            // template holds "%s" in place of the name, which is kept separately.
            if (Application.SummaryInstances.ContainsKey(Identifier))
                Application.SummaryInstances[Identifier].Occurrences++;
            else
                Application.SummaryInstances.Add(Identifier, new SummaryInstance($"{State} %s {Preposition} {BlockInstanceReference.SheetName}.", Name, 1));
            
            return new(DrawingObjectReference.ObjectType, Identifier);
        }

        Annotation AnnotationReference = (Annotation)DrawingObjectReference;
        // Annotations owned by "drawing sheet" name only the sheet; all others name their owner
        // and then the sheet.
        string Id = AnnotationReference.Owner == "drawing sheet" ? $"{State} {Name} {Preposition} {AnnotationReference.SheetName}." :
                                                                $"{State} {Name} {Preposition} {AnnotationReference.Owner} on {AnnotationReference.SheetName}.";
        
        if (Application.SummaryInstances.ContainsKey(Id))
            Application.SummaryInstances[Id].Occurrences++;
        else if (AnnotationReference.Owner == "drawing sheet")
            Application.SummaryInstances.Add(Id, new SummaryInstance($"{State} %s {Preposition} {AnnotationReference.SheetName}.", Name, 1));
        else
            Application.SummaryInstances.Add(Id, new SummaryInstance($"{State} %s {Preposition} {AnnotationReference.Owner} on {AnnotationReference.SheetName}.", Name, 1));

        return new(DrawingObjectReference.ObjectType, Id);
    }

    public string Changes { get; set; }
    public string ObjectType { get; set; }
    /// <summary>
    /// Keyed by member name, and each value is the Diff built for that member.
    /// </summary>
    public Dictionary<string, Diff> Members { get; set; }

    /// <summary>
    /// A member already present is replaced, but its new text is still appended after any earlier
    /// text in Changes.
    /// </summary>
    public void Add(string Member, string FormattedMember, string Name, object Current, object Previous)
    {
        string MemberChanges;

        if (Members.ContainsKey(Member))
            Members[Member] = new(Member, Name + " " + FormattedMember, Current, Previous, out MemberChanges);
        else
            Members.Add(Member, new(Member, Name + " " + FormattedMember, Current, Previous, out MemberChanges));

        if (Changes == string.Empty)
            Changes = MemberChanges;
        else
            Changes += " " + MemberChanges;
    }

    /// <summary>
    /// Uses Dictionary.Add, so a member name that is already present throws ArgumentException.
    /// </summary>
    public void Add(DiffObject DiffObjectReference)
    {
        foreach (KeyValuePair<string, Diff> Member in DiffObjectReference.Members)
            Members.Add(Member.Key, Member.Value);
        
        if (Changes == string.Empty)
            Changes = DiffObjectReference.Changes;
        else
            Changes += " " + DiffObjectReference.Changes;
    }

    /// <summary>
    /// Changes starts empty, which the Add methods check so the first text gets no leading space.
    /// </summary>
    public DiffObject(string ObjectType)
    {
        this.ObjectType = ObjectType;
        Changes = string.Empty;
        Members = [];
    }

    public DiffObject(string ObjectType, string Changes)
    {
        this.ObjectType = ObjectType;
        this.Changes = Changes;
        Members = [];
    }
}
