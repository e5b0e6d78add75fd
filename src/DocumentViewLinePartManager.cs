using System;
using System.Windows;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.Parsing;
using System.Collections.Generic;
using System.Windows.Media;
using Infragistics.Collections;
using System.Globalization;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Builds the parts of one view line from text runs, tracking the running pixel width and line
	/// height, then merges the parts and draws them into the line visual.
	/// </summary>
	internal class DocumentViewLinePartManager
	{
#region Fields

		private List<DocumentViewLinePartInfo> _partInfoList = null;
		private	CultureInfo	_cultureInfo = null;
		private System.Windows.FlowDirection _flowDirection;
		private double _tabExtent;
		private double _currentPixelLength = 0;
		private double _currentHeight = 0;
		private double _averageCharacterHeight;
		private TextDocumentAppearance _defaultAppearance = null;
		private DocumentViewLine _viewLine = null;
		private DocumentViewLineVisual _documentViewLineVisual = null;

		private const char TABCHAR = '\t';
		private const char SPACECHAR = ' ';

#endregion // Fields

#region Constructor

		internal DocumentViewLinePartManager(DocumentViewLine viewLine, CultureInfo cultureInfo, FlowDirection flowDirection, double tabExtent,
			TextDocumentAppearance defaultAppearance)
		{
			_viewLine = viewLine;
			_cultureInfo = cultureInfo;
			_flowDirection = flowDirection;
			_tabExtent = tabExtent;
			_defaultAppearance = defaultAppearance;
			// The height of "W" in the default appearance is a floor for LineHeight, so an empty
			// line or one with only small text still gets a usable height.
			_averageCharacterHeight = defaultAppearance.GetStringSize("W", true).Height;
		}
#endregion // Constructor

#region Properties

#region Internal Properties

		internal CultureInfo CultureInfo { get { return _cultureInfo; } }

		internal TextDocumentAppearance DefaultAppearance { get { return _defaultAppearance; } }

		internal DocumentViewLineVisual DocumentViewLineVisual
		{
			get { return _documentViewLineVisual; }
			set { _documentViewLineVisual = value; }
		}

		internal FlowDirection FlowDirection { get { return _flowDirection; } }


		internal IEnumerable<IDocumentViewLinePart> GetParts()
		{
			foreach (IDocumentViewLinePart part in this.PartInfoList)
				yield return part;
		}

		internal double LineHeight
		{
			get
			{
				return System.Math.Max(_currentHeight, _averageCharacterHeight);
			}
		}

		internal double LineWidth { get { return _currentPixelLength; } }

		internal double TabExtent { get { return _tabExtent; } }

		internal DocumentViewLine ViewLine { get { return _viewLine; } }

#endregion // Internal Properties

#region Private Properties

		private List<DocumentViewLinePartInfo> PartInfoList
		{
			get	{ if (_partInfoList == null)				{ _partInfoList = new List<DocumentViewLinePartInfo>(); }

				return _partInfoList;
			}
		}

#endregion // Private Properties

#endregion // Properties

		// Called to add Text and Whitespace (tabs and spaces).
		internal void AddText(string text, TextDocumentAppearance appearance)
		{
			int length = text.Length;
			int i = 0;

			Size spaceSize = appearance.GetStringSize(SPACECHAR.ToString());
			// Tab stops are multiples of TabExtent space widths in this appearance. For example, a
			// space width of 7 and a TabExtent of 4 put the stops at 28, 56 and 84 pixels.
			double modLength = spaceSize.Width * this.TabExtent;

			// Even a run of tabs only contributes this font's height to the line.
			_currentHeight = System.Math.Max(_currentHeight, spaceSize.Height);

			while (i < length)
			{
				char c = text[i];
				switch (c)
				{
					case TABCHAR:
						{
							// We need to find out the remaining pixels until we reach the next modulus.
							double remainingWidthUntilNextModulus = modLength - (ModDoubles(_currentPixelLength, modLength));

							// A tab at left 30 with stops every 28 gets width 28 - 2 = 26 and ends
							// at 56. A tab starting exactly on a stop gets a full stop width,
							// never zero.
							DocumentViewLinePartInfo partInfo = new DocumentViewLinePartInfo(_viewLine,
								DocumentViewLinePartType.Tab,
								text.Substring(i, 1),
								_currentPixelLength,
								appearance,
								remainingWidthUntilNextModulus);

							PartInfoList.Add(partInfo);

							_currentPixelLength += remainingWidthUntilNextModulus;
							i++;
						}
						break;

					case SPACECHAR:
						{
							// Gather up the spaces until we hit something else
							int spaceCount = 1;
							i++;
							while (i < length && text[i] == SPACECHAR)
							{
								i++;
								spaceCount++;
							}

							// Runs of spaces become Text parts rather than Tab parts, so they are
							// measured by the font and can merge with neighbouring text.
							AddTextHelper(GetSpaces(spaceCount), appearance);
						}
						break;

					default:
						{
							// Gather up the text until we hit something else
							int startingIndex = i;
							int count = 1;

							i++;
							// Only tab and space end a word, so any other whitespace character
							// stays inside the word run.
							while (i < length && IsWhitespace(text[i]) == false)
							{
								count++;
								i++;
							}

							AddTextHelper(text.Substring(startingIndex, count), appearance);
						}
						break;
				} // switch( text[i] )
			} // While
		}

		/// <summary>
		/// Measures one Text part at the current pixel position and appends it, then advances the
		/// line width and raises the line height.
		/// </summary>
		private void AddTextHelper(string text, TextDocumentAppearance appearance)
		{
			Size? size = appearance.GetStringSize(text, true);

			DocumentViewLinePartInfo partInfo = null;

			partInfo = new DocumentViewLinePartInfo(_viewLine,
				DocumentViewLinePartType.Text,
				text,
				_currentPixelLength,
				appearance);

			// Set the width of the part info immediately to the measured size of the text.
			// Later on, when the part infos are compressed, the formatted text of merged part infos is rebuilt.
			partInfo.FormattedText = GetFormattedTextHelper(partInfo);
			// The width comes from GetStringSize, not from the FormattedText, so LineWidth and
			// part positions follow the appearance's own measurement.
			partInfo.Width = size.Value.Width;


			PartInfoList.Add(partInfo);
			_currentPixelLength += partInfo.Width;
			_currentHeight = System.Math.Max(_currentHeight, size.Value.Height);
		}

		/// <summary>
		/// Returns a new list in which consecutive compatible parts are merged, with summed widths
		/// and the Left of the first part in each group. The input parts are never modified, so hit
		/// testing can still walk the unmerged list. Empty input gives an empty list.
		/// </summary>
		private List<DocumentViewLinePartInfo> CompressPartInfoList(List<DocumentViewLinePartInfo> partInfoList)
		{
			List<DocumentViewLinePartInfo> compressedPartInfoList =
				new List<DocumentViewLinePartInfo>(partInfoList.Count);

			DocumentViewLinePartInfo currentPartInfo = null;

			bool partWasStarted = false;

			foreach (DocumentViewLinePartInfo partInfo in partInfoList)
			{
				switch (partInfo.PartType)
				{
					case DocumentViewLinePartType.Text:
						partWasStarted = false;
						if (currentPartInfo == null || !currentPartInfo.IsCompatibleWith(partInfo))
						{
							partWasStarted = true;
						}

						if ( partWasStarted )
						{
							// Only add the current part info when we reach the beginning of a new part type.
							if (currentPartInfo != null)
							{
								UpdatePartInfoFormattedText(currentPartInfo);

								compressedPartInfoList.Add(currentPartInfo);
							}

							// A copy is made so that appending to the group never changes a part
							// in the source list.
							currentPartInfo = new DocumentViewLinePartInfo(partInfo.ViewLine,
								partInfo.PartType,
								partInfo.Text,
								partInfo.Left,
								partInfo.Appearance);

							// Set the width to the initial width of the first part info
							currentPartInfo.Width = partInfo.Width;
						}
						else
						{
							currentPartInfo.AppendText(partInfo.Text);
							// Update the width with the width of the part we are merging into this one
							currentPartInfo.Width += partInfo.Width;
						}
						break;

					case DocumentViewLinePartType.Tab:
						partWasStarted = false;

						if (currentPartInfo == null || !currentPartInfo.IsCompatibleWith(partInfo))
						{
							partWasStarted = true;
						}

						if (partWasStarted)
						{
							// Only add the current part info when we reach the beginning of a new part type.
							if (currentPartInfo != null)
							{
								UpdatePartInfoFormattedText(currentPartInfo);

								compressedPartInfoList.Add(currentPartInfo);
							}

							currentPartInfo = new DocumentViewLinePartInfo(partInfo.ViewLine,
								partInfo.PartType,
								partInfo.Text,
								partInfo.Left,
								partInfo.Appearance,
								partInfo.Width);
						}
						else
						{
							// Merged tabs only add width. Their text is not appended, so the group
							// keeps the first tab's text.
							currentPartInfo.Width += partInfo.Width;
						}
						break;
				} // switch( whitespace[i] )
			} // foreach

			// The loop emits a group only when a later part starts a new one, so the last open
			// group is flushed here.
			if (currentPartInfo != null)
			{
				UpdatePartInfoFormattedText(currentPartInfo);

				compressedPartInfoList.Add(currentPartInfo);
			}

			return compressedPartInfoList;
		}

		/// <summary>
		/// Renders the compressed parts into the line visual, which must be set before this is
		/// called. Parts are drawn left to right from 0 using the summed widths, not each part's
		/// Left.
		/// </summary>
		internal void FinalizeContent()
		{
			List<DocumentViewLinePartInfo> orderedPartInfos = CompressPartInfoList(PartInfoList);

			// RenderOpen replaces the visual's previous drawing, and Close at the end commits the
			// new one.
			DrawingContext dc = this.DocumentViewLineVisual.RenderOpen();

			double left = 0;

			foreach (DocumentViewLinePartInfo partInfo in orderedPartInfos)
			{
				switch (partInfo.PartType)
				{
					case DocumentViewLinePartType.Text:
						FormattedText formattedText = partInfo.FormattedText;

						// The background spans the part's width and the height without margins. It
						// is drawn before the text so the text sits on top, and tabs get no
						// background.
						if (partInfo.Appearance.IsBackgroundSet)
							dc.DrawRectangle(partInfo.Appearance.Background, null, new Rect(left, 0, partInfo.Width, this.DocumentViewLineVisual.HeightWithoutMargins));

						dc.DrawText(formattedText, new Point(left, 0));

						left += partInfo.Width;
						break;

					case DocumentViewLinePartType.Tab:
						left += partInfo.Width;
						break;
				}
			}

			dc.Close();
		}

		/// <summary>
		/// Maps a pixel offset to a caret index by walking the unmerged parts one character at a
		/// time. An empty line gives 0, and an offset past the end gives the total character count.
		/// </summary>
		internal int GetCharacterIndexFromXOffset(double xOffset)
		{
			// Use a double to keep track of the current left.
			double currentLeft = 0.0;
			int characterIndex = 0;

			foreach (DocumentViewLinePartInfo part in PartInfoList)
			{
				double width;

				TextDocumentAppearance appearance = part.Appearance;
				DocumentViewLinePartType partType = part.PartType;
				switch (partType)
				{
					case DocumentViewLinePartType.Text:
						string text = part.Text;
						int length = text.Length;

						for (int i = 0; i < length; i++)
						{
							// For example, a 10 pixel character at 0 gives index 0 for offsets
							// below 5 and index 1 from 5 on.
							width = appearance.GetStringSize(text.Substring(i, 1)).Width;

							// Check if half of the character width would put us over.
							if (currentLeft + (width / 2) > xOffset)
								return characterIndex;

							characterIndex++;
							currentLeft += width;

							// Kerning has to be taken into account since all text segments are measured separately so 
							// kerning is not automatically accounted when measuring a string of several characters.
							if ((appearance.IsFontFixedSize == false) && (i > 0))
								currentLeft -= appearance.GetCharacterPairKerningAdjustment(text[i - 1], text[i]);
						}
						break;

					case DocumentViewLinePartType.Tab:
						// Check if half of the tab width would put us over.
						if (currentLeft + (part.Width / 2) > xOffset)
							return characterIndex;

						characterIndex++;
						currentLeft += part.Width;
						break;
				}
			}

			return characterIndex;
		}

		/// <summary>
		/// This is the inverse of GetCharacterIndexFromXOffset and uses the same per-character
		/// widths and kerning, so the two agree. An index of zero or less gives 0, and an index
		/// past the end gives the full width.
		/// </summary>
		internal double GetXOffsetFromCharacterIndex(int characterIndex)
		{
			double xOffset = 0;
			int i = 0;

			// The break statements below leave only the inner loop or the switch. Later parts are
			// still visited but add nothing once i has reached characterIndex.
			foreach (DocumentViewLinePartInfo part in PartInfoList)
			{
				TextDocumentAppearance appearance = part.Appearance;

				switch (part.PartType)
				{
					case DocumentViewLinePartType.Text:
						string text = part.Text;
						int stringLength = text.Length;

						for (int x = 0; x < stringLength; x++)
						{
							// Stop once the requested character index is reached.
							if (i >= characterIndex)
								break;

							double width = appearance.GetStringSize(text.Substring(x, 1)).Width;

							i++;
							xOffset += width;

							// Kerning has to be taken into account since all text segments are measured separately so 
							// kerning is not automatically accounted when measuring a string of several characters.
							if ((appearance.IsFontFixedSize == false) && (x > 0))
								xOffset -= appearance.GetCharacterPairKerningAdjustment(text[x - 1], text[x]);
						}
						break;

					case DocumentViewLinePartType.Tab:
						// If we have found the index we are looking for, break.
						if (i >= characterIndex)
							break;

						i++;
						xOffset += part.Width;
						break;
				}
			}

			return xOffset;
		}

		internal Point PointFromCharacterIndex(int characterIndex)
		{
			// Y is the top of the line's bounds.
			return new Point(this.GetXOffsetFromCharacterIndex(characterIndex), ViewLine.Bounds.Top);
		}

		internal TextLocation TextLocationFromPoint(Point point)
		{
			// Only X is used; the line index comes from this line's snapshot info whatever point.Y
			// is.
			return new TextLocation(_viewLine.SnapshotLineInfo.LineIndex, this.GetCharacterIndexFromXOffset(point.X));
		}

		// Return constant space strings for small counts to cut down on memory allocations.
		private static string GetSpaces(int spaceCount)
		{
			switch (spaceCount)
			{
				case 1: return " ";
				case 2: return "  ";
				case 3: return "   ";
				case 4: return "    ";
				case 5: return "     ";
				case 6: return "      ";
				case 7: return "       ";
				case 8: return "        ";
				case 9: return "         ";
				case 10: return "          ";
			}

			// Counts above 10 allocate a new string on every call.
			return new string(' ', spaceCount);
		}

		private static bool IsWhitespace(char c)
		{
			return c == TABCHAR || c == SPACECHAR;
		}

		/// <summary>
		/// Italic and bold are applied to the whole string on top of the typeface, using the
		/// manager's culture and flow direction.
		/// </summary>
		private FormattedText GetFormattedTextHelper(DocumentViewLinePartInfo partInfo)
		{
			TextDocumentAppearance appearance = partInfo.Appearance;

			string text = partInfo.Text;

			FormattedText ft = new FormattedText(text,
				this._cultureInfo,
				this._flowDirection,
				appearance.Typeface,
				appearance.FontSize,
				appearance.Foreground,
				null,
				appearance.TextFormattingMode
				);
			if (appearance.FontItalic)
				ft.SetFontStyle(System.Windows.FontStyles.Italic);
			if (appearance.FontBold)
				ft.SetFontWeight(System.Windows.FontWeights.Bold);

			return ft;
		}

		private double ModDoubles(double value1, double value2)
		{
			// Treating a result close to value2 as 0 means a line already at a tab stop gets a
			// full-width tab instead of a nearly zero-width one.
			double result = value1 % value2;

			//This is a 'fix' for an issue in the double class where 6%.3 evaluates to something like 0.0999996 instead of something like 0.10000003
			if (result == value2 || Infragistics.CoreUtilities.AreClose(result, value2))
				return 0.0;
			else
				return result;
		}

		// The compress method may have made the width of the part much greater than the original. In that case we need to update the formatted text to use the new size
		private void UpdatePartInfoFormattedText(DocumentViewLinePartInfo partInfo)
		{
			// Tabs carry no FormattedText, so only text groups are rebuilt.
			if (partInfo.PartType != DocumentViewLinePartType.Text)
				return;

			partInfo.FormattedText = this.GetFormattedTextHelper(partInfo);
		}
	}
}
