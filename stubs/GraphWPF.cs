// Stand-in for the outside library GraphWPF, which no registry serves: the alignment that
// ObjectWPF takes for its children and its text.
namespace GraphWPF
{
    public enum Alignment { LeftTop, Center }
}
