/*
 * Keeps bounded undo and redo histories of whole-grid snapshots, each capped at 64 entries.
 * CreateRestorePoint must be given the grid before an edit; it stores a snapshot and clears redo,
 * because a new edit makes those states stale. Undo and Redo each push the current grid onto the
 * opposite history and write the popped snapshot back into the same Binding cells.
 */
using Common.Library;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.ViewModels;
using System;

namespace IxvoNix.Logic.Ladder.Services
{
    public class LadderRedoUndoService
    {
        private const int NUMBER_OF_CHANGES_TO_KEEP = 64;

        private readonly DropOutStack<LadderElement[,]> _undoPoints;
        private readonly DropOutStack<LadderElement[,]> _redoPoints;

        public LadderRedoUndoService()
        {
            this._undoPoints = new DropOutStack<LadderElement[,]>(NUMBER_OF_CHANGES_TO_KEEP);
            this._redoPoints = new DropOutStack<LadderElement[,]>(NUMBER_OF_CHANGES_TO_KEEP);
        }

        public void CreateRestorePoint(Binding<LadderElement>[][] programBeforeChange)
        {
            if (programBeforeChange == null)
            {
                throw new ArgumentException("Cannot be null", nameof(programBeforeChange));
            }

            var copy = MakeProgramCopy(programBeforeChange);

            _undoPoints.Push(copy);
            _redoPoints.Clear();
        }

        public void Undo(Binding<LadderElement>[][] programOriginal)
        {
            var restorePoint = _undoPoints.Pop();
            // The current state is copied before the restore is applied, so the redo entry holds
            // the grid as it was before this undo. If nothing was popped, the copy is discarded
            // and the grid is untouched.
            var currentStateCopy = MakeProgramCopy(programOriginal);

            if (restorePoint == null)
            {
                return;
            }

            ApplyStateFromRestorePoint(programOriginal, restorePoint);

            _redoPoints.Push(currentStateCopy);
        }

        public void Redo(Binding<LadderElement>[][] programOriginal)
        {
            var restorePoint = _redoPoints.Pop();
            var currentStateCopy = MakeProgramCopy(programOriginal);

            if (restorePoint == null)
            {
                return;
            }

            ApplyStateFromRestorePoint(programOriginal, restorePoint);

            _undoPoints.Push(currentStateCopy);
        }

        private static void ApplyStateFromRestorePoint(Binding<LadderElement>[][] programOriginal, LadderElement[,] restorePoint)
        {
            for (var i = 0; i < programOriginal.Length; i++)
            {
                for (var j = 0; j < programOriginal[0].Length; j++)
                {
                    programOriginal[i][j].Content = restorePoint[i, j];
                }
            }
        }

        private LadderElement[,] MakeProgramCopy(Binding<LadderElement>[][] program)
        {
            // The first index is the row and the second the column, matching the jagged grid.
            int width = program.Length;
            int height = program[0].Length;

            var copy = new LadderElement[width, height];
            for (var i = 0; i < width; i++)
            {
                for (var j = 0; j < height; j++)
                {
                    copy[i, j] = CreateCopyOrKeepReference(program[i][j].Content);
                }
            }

            return copy;
        }

        private LadderElement CreateCopyOrKeepReference(LadderElement content)
        {
            // The shared Empty instance is stored as is, so the services' == comparisons against
            // LadderElement.Empty still match after a restore.
            if (content == LadderElement.Empty)
            {
                return LadderElement.Empty;
            }
            else
            {
                return Cloner.DeepClone(content);
            }
        }
    }
}
