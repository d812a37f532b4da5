/*
 * Rhino user data that carries a Cutter on an object. When Rhino transforms the object,
 * OnTransform only records the transform; TransformCutter later applies it to the Cutter as a
 * command, pushes that command onto an undo stack and registers a custom undo event with the
 * document. The undo handler moves commands between the undo and redo stacks and re-registers
 * itself so the next step can reach it. A duplicate shares the same Cutter object as its source
 * until ReplaceCutterWithCopy is called.
 */
using ApeCommon.Elements.Features;
using Rhino.DocObjects.Custom;
using System.Collections.Generic;
using Rhino.Geometry;
using System;
using Soltavex.Ape.RhinoUtils.Extensions;
using Soltavex.Ape.RhinoUtils.Utilities;

namespace ApeCommon.Data
{
	public class CutterUserDictionary : UserDictionary
	{
		#region private properties
		private const string CustomUndoEventName = "CutterModify";
		private Rhino.RhinoDoc Doc;
		#endregion private properties

		#region public properties
		public Cutter Cutter { get; private set; }
		/// <summary>
		/// Placement the cutter had when attached; relative transforms are measured from it.
		/// </summary>
		Transform InitialTransform { get; set; }
		Transform RecentTransform { get; set; }
		#endregion public properties
		Stack<ICommand> _UndoStack = new Stack<ICommand>();
		Stack<ICommand> _RedoStack = new Stack<ICommand>();

		public CutterUserDictionary(Cutter cutter, Transform initialXForm, Rhino.RhinoDoc doc)
		{
			Cutter = cutter;
			InitialTransform = initialXForm;
			Doc = doc;
		}

		public CutterUserDictionary() { }

		/// <summary>
		/// Only records the transform; the cutter stays put until TransformCutter runs.
		/// </summary>
		protected override void OnTransform(Transform transform)
		{
			base.OnTransform(transform);
			RecentTransform = transform;
		}
		/// <summary>
		/// Mirrors and non-similarity transforms are ignored, leaving the cutter and both stacks
		/// unchanged.
		/// </summary>
		public void TransformCutter()
		{
			if (RecentTransform.SimilarityType == TransformSimilarityType.OrientationPreserving)
			{
				TransformCutterCommand transformCutterCommand = new TransformCutterCommand(Cutter, GetRelativeTransform(RecentTransform));
				transformCutterCommand.Execute();
				_UndoStack.Push(transformCutterCommand);
				Doc.AddCustomUndoEvent(CustomUndoEventName, OnUndoEventHandler);
			}
		}
		public void ReplaceCutterWithCopy()
		{
			Cutter = this.Cutter.Copy() as Cutter;
		}
		/// <summary>
		/// Example: if the plane from InitialTransform sits at (10,0,0) with world axes and the
		/// recent move is (5,0,0), it moves to (15,0,0), the pivot brings it back to (5,0,0), and
		/// the result is a translation by (5,0,0).
		/// </summary>
		private Transform GetRelativeTransform(Transform transform)
		{
			Plane cutterPlane = Planes.GetFromTransform(InitialTransform);
			Transform pivot = Transform.Translation(Plane.WorldXY.Origin - cutterPlane.Origin);
			cutterPlane.Transform(transform);
			cutterPlane.Transform(pivot);
			return Transform.PlaneToPlane(Plane.WorldXY, cutterPlane);
		}
		/// <summary>
		/// Rhino calls this for both undo and redo; CreatedByRedo selects the direction, and
		/// re-registering allows the reverse step.
		/// </summary>
		private void OnUndoEventHandler(Object sender, Rhino.Commands.CustomUndoEventArgs e)
		{
			if (e.ActionDescription == CustomUndoEventName)
			{
				if (e.CreatedByRedo)
					Redo();
				else
					Undo();
				e.Document.AddCustomUndoEvent(CustomUndoEventName, OnUndoEventHandler);
			}
		}

		/// <summary>
		/// Stack.Pop throws on an empty stack, so each undo needs an earlier push from
		/// TransformCutter.
		/// </summary>
		private void Undo()
		{
			ICommand undoCommand = _UndoStack.Pop();
			undoCommand.Unexecute();
			_RedoStack.Push(undoCommand);
		}

		private void Redo()
		{
			ICommand redoCommand = _RedoStack.Pop();
			redoCommand.Execute();
			_UndoStack.Push(redoCommand);
		}

		/// <summary>
		/// Only references are copied, so source and duplicate share the same Cutter and document;
		/// their undo and redo stacks start empty.
		/// </summary>
		protected override void OnDuplicate(UserData source)
		{
			var reference = source as CutterUserDictionary;
			if (reference is not null)
			{
				if (reference.Dictionary is not null)
				{
					Cutter = reference.Cutter;
					InitialTransform = reference.InitialTransform;
					RecentTransform = reference.RecentTransform;
					Doc = reference.Doc;
					base.OnDuplicate(reference);
				}
			}
		}

		/// <summary>
		/// Null when the object carries no CutterUserDictionary.
		/// </summary>
		public static CutterUserDictionary GetFromRhinoObject(Rhino.DocObjects.RhinoObject rhinoObject)
		{
			return rhinoObject.Attributes.UserData.Find(typeof(CutterUserDictionary)) as CutterUserDictionary;
		}
	}
	/// <summary>
	/// Each command applies one transform, and undoing it applies the inverse.
	/// </summary>
	class TransformCutterCommand : ICommand
	{
		public bool resultedFromPreviousAction { get; set; }
		Cutter Cutter { get; set; }
		Rhino.Geometry.Transform Transform { get; set; }

		internal TransformCutterCommand(Cutter cutter, Transform transform)
		{
			Cutter = cutter;
			Transform = transform;
		}

		public void Execute()
		{
			Cutter.Transform(this.Transform);
		}

		public void Unexecute()
		{
			Cutter.Transform(this.Transform.GetInverse());
		}
	}

}
