/*
 * Holds an ordered list of IL objects as a single ILObject. Enumerating a block yields only its
 * direct children. ListObjects walks into nested blocks and expressions. DeepClone copies every
 * child through that child's own DeepClone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class ILBlock : ILObject, IEnumerable<ILObject>
    {
        #region Public properties

        public List<ILObject> Objects { get; }

        #endregion

        #region Constructors

        public ILBlock()
        {
            // The constructor starts with an empty list with room for 256 objects. The list is
            // filled afterwards through Objects.
            Objects = new List<ILObject>(256);
        }

        public ILBlock(IEnumerable<ILObject> objects)
        {
            Objects = new List<ILObject>(objects);
        }

        #endregion

        #region Interfaces implementations

        public virtual IEnumerator<ILObject> GetEnumerator()
        {
            return Objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The walk is depth-first. A nested ILBlock is not yielded itself, only its contents,
        /// while an ILExpression is yielded before its nested instructions. For example, [A,
        /// Block[B, C], Expr E{D}] yields A, B, C, E, D.
        /// </summary>
        public IEnumerable<ILObject> ListObjects()
        {
            foreach (var il in Objects)
            {
                if (il is ILBlock subBlock)
                {
                    foreach (var subIl in subBlock.ListObjects())
                        yield return subIl;
                }
                else if (il is ILExpression exprBlock)
                {
                    yield return exprBlock;
                    foreach (var subIl in exprBlock.NestedInstructions.ListObjects())
                        yield return subIl;
                }
                else
                    yield return il;
            }
        }

        public override ILObject DeepClone()
        {
            // The label is carried over to the clone, and each child is cloned independently.
            return new ILBlock(Objects.Select(o => o.DeepClone())) { Label = Label};
        }
        #endregion
    }
}
