/*
 * Bundles three integer properties, Current, Previous and Modifications, set together by the
 * constructor; as a struct, it is copied on assignment.
 */
namespace DiffTool
{
    public struct Tuple
    {
        public Tuple(int Current, int Previous, int Modifications)
        {
            this.Current = Current;
            this.Previous = Previous;
            this.Modifications = Modifications;
        }

        public int Current
        {
            get;
            set;
        }

        public int Previous
        {
            get;
            set;
        }

        public int Modifications
        {
            get;
            set;
        }
    }
}
