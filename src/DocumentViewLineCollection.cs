using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// A collection containing all the visible lines that wrap the rendered document.
    /// </summary>
    public class DocumentViewLineCollection : ReadOnlyObservableCollection<DocumentViewLine>
    {
		#region Constructors (1) 

        /// <summary>
        /// Wraps the given list. Changes made to that list show through this read-only collection
        /// and raise its change notifications.
        /// </summary>
        internal DocumentViewLineCollection(ObservableCollection<DocumentViewLine> lines)
            : base(lines)
        {
		} 
		#endregion Constructors 	

        #region Properties (4) 

		#region Internal Properties 

        internal double AverageVisibleLineHeight { get; set; }

        // This is used to validate whether a target line is actually visible and can be navigated to. If there are no lines
        // visible, we still need to have a non-zero max in this case.
        internal int ComputedMaxNumberOfVisibleLines 
		{ 
			get 
			{
				// An average of 0 falls back to 15 so the division is defined. With a 300-pixel
				// area, 4 lines and no average, this gives max(max(1, 4), 20) = 20.
				var visibleLineHeight = this.AverageVisibleLineHeight == 0 ? 15 : this.AverageVisibleLineHeight;
				return Math.Max( Math.Max( 1, this.Count ), ( int ) ( this.HeightOfVisibleLineArea / visibleLineHeight ) );
			} 
		}

        internal double HeightOfVisibleLineArea  { get; set;    }

        /// <summary>
        /// Gets or sets the total length of all the lines.
        /// </summary>
        internal int TotalLength { get; set; }

        /// <summary>
        /// Gets or sets the total text length of all the lines.
        /// </summary>
        internal int TotalTextLength { get; set; } 

        /// <summary>
        /// Gets the width of the longest line in the collection.
        /// </summary>
        internal double WidthOfLongestLine { get; set; } 
		#endregion Internal Properties 

		#endregion Properties 
    }
}
