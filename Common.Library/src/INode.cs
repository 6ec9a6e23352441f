/*
 * A binary tree node: two child nodes and a text value.
 */
namespace Common.Library
{
    public interface INode
    {
        INode Left { get; }
        INode Right { get; }

        string Text { get; }
    }
}
