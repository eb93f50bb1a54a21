// Stands in for InkCanvasEditingModes (not served): the undo/redo command stack of an InkCanvas.
// The ink toolbar (003) and the ink overlay (010) enqueue one command item for each change of the
// canvas's strokes and each move or resize of a selection; Undo and Redo replay them on the
// stroke collection that the stack was made for.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;

namespace InkCanvasEditingModes
{
    public class CommandStack
    {
        private readonly Stack<CommandItem> _undoStack = new Stack<CommandItem>();
        private readonly Stack<CommandItem> _redoStack = new Stack<CommandItem>();
        // The canvas reports the changes that Undo and Redo make as new changes; they are not enqueued.
        private bool _replaying;

        public CommandStack(StrokeCollection strokes)
        {
            StrokeCollection = strokes;
        }

        public StrokeCollection StrokeCollection { get; private set; }

        public bool CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoStack.Count > 0; }
        }

        /// <summary>
        /// A new edit clears what was undone.
        /// </summary>
        public void Enqueue(CommandItem item)
        {
            if (_replaying)
                return;
            _undoStack.Push(item);
            _redoStack.Clear();
        }

        /// <summary>
        /// Undoes the last gesture: every item that carries the editing operation count of the last one.
        /// </summary>
        public void Undo()
        {
            Replay(_undoStack, _redoStack, item => item.Undo());
        }

        public void Redo()
        {
            Replay(_redoStack, _undoStack, item => item.Redo());
        }

        private void Replay(Stack<CommandItem> from, Stack<CommandItem> to, Action<CommandItem> apply)
        {
            if (from.Count == 0)
                return;
            int operation = from.Peek().EditingOperationCount;
            _replaying = true;
            try
            {
                while (from.Count > 0 && from.Peek().EditingOperationCount == operation)
                {
                    CommandItem item = from.Pop();
                    apply(item);
                    to.Push(item);
                }
            }
            finally
            {
                _replaying = false;
            }
        }
    }

    public abstract class CommandItem
    {
        /// <summary>
        /// The property under which the callers store a stroke's index in the canvas's strokes when it is added.
        /// </summary>
        public static readonly Guid STROKE_INDEX_PROPERTY = new Guid("5D6C7A24-2F0B-4B6E-9E51-7C1F0A3B8D42");

        protected CommandItem(CommandStack commandStack, int editingOperationCount)
        {
            CommandStack = commandStack;
            EditingOperationCount = editingOperationCount;
        }

        public CommandStack CommandStack { get; private set; }

        public int EditingOperationCount { get; private set; }

        public abstract void Undo();

        public abstract void Redo();
    }

    /// <summary>
    /// Strokes added to or removed from the canvas in one change.
    /// </summary>
    public class StrokesAddedOrRemovedCI : CommandItem
    {
        private readonly StrokeCollection _added;
        private readonly StrokeCollection _removed;

        public StrokesAddedOrRemovedCI(CommandStack commandStack, InkCanvasEditingMode editingMode, StrokeCollection added, StrokeCollection removed, int editingOperationCount)
            : base(commandStack, editingOperationCount)
        {
            _added = added;
            _removed = removed;
        }

        public override void Undo()
        {
            Remove(_added);
            Insert(_removed);
        }

        public override void Redo()
        {
            Remove(_removed);
            Insert(_added);
        }

        private void Remove(StrokeCollection strokes)
        {
            foreach (Stroke stroke in strokes)
            {
                if (CommandStack.StrokeCollection.Contains(stroke))
                    CommandStack.StrokeCollection.Remove(stroke);
            }
        }

        /// <summary>
        /// A stroke goes back at the index stored with it, or at the end when it has none or the collection is shorter.
        /// </summary>
        private void Insert(StrokeCollection strokes)
        {
            StrokeCollection target = CommandStack.StrokeCollection;
            foreach (Stroke stroke in strokes)
            {
                int index = target.Count;
                if (stroke.ContainsPropertyData(STROKE_INDEX_PROPERTY))
                    index = Math.Min(Math.Max((int)stroke.GetPropertyData(STROKE_INDEX_PROPERTY), 0), target.Count);
                target.Insert(index, stroke);
            }
        }
    }

    /// <summary>
    /// A selection moved or resized from one rectangle to another.
    /// </summary>
    public class SelectionMovedOrResizedCI : CommandItem
    {
        private readonly StrokeCollection _selection;
        private readonly Rect _newRect;
        private readonly Rect _oldRect;

        public SelectionMovedOrResizedCI(CommandStack commandStack, StrokeCollection selection, Rect newRect, Rect oldRect, int editingOperationCount)
            : base(commandStack, editingOperationCount)
        {
            _selection = selection;
            _newRect = newRect;
            _oldRect = oldRect;
        }

        public override void Undo()
        {
            _selection.Transform(Map(_newRect, _oldRect), false);
        }

        public override void Redo()
        {
            _selection.Transform(Map(_oldRect, _newRect), false);
        }

        /// <summary>
        /// The matrix that takes the rectangle from onto the rectangle to.
        /// </summary>
        private static Matrix Map(Rect from, Rect to)
        {
            Matrix matrix = Matrix.Identity;
            matrix.Translate(-from.X, -from.Y);
            matrix.Scale(from.Width == 0 ? 1 : to.Width / from.Width, from.Height == 0 ? 1 : to.Height / from.Height);
            matrix.Translate(to.X, to.Y);
            return matrix;
        }
    }
}
