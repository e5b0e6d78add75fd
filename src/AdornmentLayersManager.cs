/*
 * Keeps one AdornmentLayer per AdornmentLayerInfo key for a text area, and places those layers in
 * the text area's Children collection in the order produced by sorting the keys' positioning info.
 * The constructor checks the text area, its document view and the editor for null. It then calls
 * VerifyLayers, which creates the five default layers and sends each one through
 * AddAdornmentLayer. The add and remove methods keep the dictionary and the Children collection in
 * step, so a layer's index among the children follows its index in the sorted key list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Editors.Primitives;
using System.Windows;
using System.Windows.Controls;


namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// The manager of <see cref="AdornmentLayer"/> instances for a given <see cref="EditorDocumentViewTextArea"/>.
	/// </summary>
	internal class AdornmentLayersManager
	{
		#region Member Variables

		private EditorDocumentViewTextArea _viewTextArea;
		private DocumentViewBase _documentView;
		private XamSyntaxEditor _syntaxEditor;

		/// <summary>
		/// Keyed by layer info, so only one layer per key is ever stored.
		/// </summary>
		private Dictionary<AdornmentLayerInfo, AdornmentLayer> _layers;


		#endregion //Member Variables

		#region Constructor
		internal AdornmentLayersManager( EditorDocumentViewTextArea viewTextArea )
		{
			CoreUtilities.ValidateNotNull(viewTextArea, "viewTextArea");
			CoreUtilities.ValidateNotNull(viewTextArea.DocumentView, "viewTextArea.DocumentView");
			CoreUtilities.ValidateNotNull(viewTextArea.DocumentView.SyntaxEditor, "viewTextArea.DocumentView.SyntaxEditor");

			_viewTextArea = viewTextArea;
			_documentView = viewTextArea.DocumentView;
			_syntaxEditor = viewTextArea.DocumentView.SyntaxEditor;
			
			this.VerifyLayers();
		} 
		#endregion //Constructor

		#region Properties
		/// <summary>
		/// Created lazily with room for four entries; it grows when the five default layers are
		/// added.
		/// </summary>
		private Dictionary<AdornmentLayerInfo, AdornmentLayer> Layers
		{
			get
			{
				if (_layers == null)
				{
					_layers = new Dictionary<AdornmentLayerInfo, AdornmentLayer>(4);
				}

				return _layers;
			}
		}

		#endregion //Properties
		#region Methods
		internal void AddAdornmentLayer(AdornmentLayer adornmentLayerToAdd)
		{
			// A layer whose info is already a key is ignored entirely, even if it is a different
			// instance, and it is not added to the children.
			if (!Layers.ContainsKey(adornmentLayerToAdd.AdornmentLayerInfo))
			{
				// Add layer to dictionary
				Layers.Add(adornmentLayerToAdd.AdornmentLayerInfo, adornmentLayerToAdd);
				List<Infragistics.ISupportPositioning> positions = new List<Infragistics.ISupportPositioning>(Layers.Count);
				// Get the positions from the layers
				foreach (AdornmentLayerInfo info in Layers.Keys)
				{
					positions.Add(info);
				}
				// Sort them
				bool result;
				// All keys are sorted again on every add, so the new layer's slot reflects the
				// whole current set. If the sort reports failure, a debugger error is logged and
				// the resulting order is still used.
				Infragistics.PositionSorter.Sort(positions, out result, null);
				// Verify the sort
				if (!result)
				{
					SyntaxEditorUtilities.LogDebuggerError(
						1,
						"Layout",
						"Invalid ISupportPositioning info specified for one or more AdornmentLayers.  AdornmentLayer order will be undefined.");
				}

				// Add the UIElement at the appropriate place in the Children collection
				UIElementCollection children = _viewTextArea.Children;
				int numberOfLayersAlreadyAdded = children.Count;
				// Example: the children hold A, B and C, and the sort yields A, D, B, C. D's index
				// is 1, which is below the three children, so D is inserted at 1. An index equal
				// to or beyond the child count appends instead.
				int adornmentLayerToAddIndex = positions.IndexOf(adornmentLayerToAdd.AdornmentLayerInfo);
				// If our index is valid
				if (adornmentLayerToAddIndex > -1)
				{
					// If the layer goes at the end
					if (adornmentLayerToAddIndex >= numberOfLayersAlreadyAdded)
					{
						children.Add(adornmentLayerToAdd);
					}
					// Otherwise
					else
					{
						// Insert at the calculated index
						children.Insert(adornmentLayerToAddIndex, adornmentLayerToAdd);
					}
				}
			}
		}

		internal AdornmentLayer GetAdornmentLayer(AdornmentLayerInfo adornmentLayerInfo)
		{
			if (this.Layers.ContainsKey(adornmentLayerInfo))
			{
				return this.Layers[adornmentLayerInfo];
			}

			return null;
		}

		internal void InvalidateAllLayers()
		{
			foreach (AdornmentLayer layer in this.Layers.Values)
			{
				layer.InvalidateMeasure();
			}
		}

		internal void InvalidateLayer(AdornmentLayerInfo layerInfo)
		{
			if (this.Layers.ContainsKey(layerInfo))
			{
				this.Layers[layerInfo].InvalidateMeasure();
			}
		}

		internal void RemoveAdornmentLayer(AdornmentLayer adornmentLayerToRemove)
		{
			if (_viewTextArea.Children.Contains(adornmentLayerToRemove))
			{
				_viewTextArea.Children.Remove(adornmentLayerToRemove);
			}

			// The key is removed whether or not the element was a child.
			this.Layers.Remove(adornmentLayerToRemove.AdornmentLayerInfo);
		}

		internal void RemoveAllAdornmentLayers()
		{
			// This clears every child of the text area, not only the tracked layers.
			_viewTextArea.Children.Clear();
			this.Layers.Clear();
		}

		/// <summary>
		/// Adds only the default layers whose keys are missing. It can therefore be called again,
		/// for example after RemoveAllAdornmentLayers, without duplicating layers.
		/// </summary>
		internal void VerifyLayers()
		{
			if (!this.Layers.ContainsKey(AdornmentLayerInfo.TextBackground))
			{
				this.AddLayerPrivate(AdornmentLayerInfo.TextBackground);
			}

			if (!this.Layers.ContainsKey(AdornmentLayerInfo.Selection))
			{
				this.AddLayerPrivate(AdornmentLayerInfo.Selection);
			}

			if (!this.Layers.ContainsKey(AdornmentLayerInfo.SyntaxError))
			{
				this.AddLayerPrivate(AdornmentLayerInfo.SyntaxError);
			}

			if (!this.Layers.ContainsKey(AdornmentLayerInfo.TextForeground))
			{
				this.AddLayerPrivate(AdornmentLayerInfo.TextForeground);
			}

			if (!this.Layers.ContainsKey(AdornmentLayerInfo.Caret))
			{
				this.AddLayerPrivate(AdornmentLayerInfo.Caret);
			}
		}

		private void AddLayerPrivate(AdornmentLayerInfo layerInfo)
		{
			AdornmentLayer adornmentLayer;
			// Only the TextForeground key gets the text-rendering subclass; every other layer is a
			// plain AdornmentLayer.
			if (layerInfo.Key == "TextForeground")
			{
				adornmentLayer = new TextAdornmentLayer(_documentView, layerInfo);
			}
			else
			{
				adornmentLayer = new AdornmentLayer(_documentView, layerInfo);
			}

			this.AddAdornmentLayer(adornmentLayer);
		}
		#endregion //Methods
	}
}
