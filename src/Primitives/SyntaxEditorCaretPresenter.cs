using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Draws the <see cref="Caret"/> of an <see cref="EditorDocumentView"/>: a blinking rectangle of the caret's size
	/// and brush at the caret's pixel location in the text area.
	/// </summary>
	public class SyntaxEditorCaretPresenter : ContentControl
	{
		#region Member Variables

		private static readonly DoubleAnimationUsingKeyFrames s_blinkAnimation = CreateBlinkAnimation();

		private Caret _caret;
		private TranslateTransform _translateTransform = new TranslateTransform();

		#endregion //Member Variables

		#region Constructor

		static SyntaxEditorCaretPresenter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SyntaxEditorCaretPresenter), new FrameworkPropertyMetadata(typeof(SyntaxEditorCaretPresenter)));
		}

		internal SyntaxEditorCaretPresenter(Caret caret)
		{
			_caret = caret;

			this.IsHitTestVisible = false;
			this.Focusable = false;
			this.RenderTransform = _translateTransform;

			caret.PropertyChanged += this.OnCaretPropertyChanged;

			this.Update();
		}

		#endregion //Constructor

		#region Methods

		private static DoubleAnimationUsingKeyFrames CreateBlinkAnimation()
		{
			// Windows' default caret blink time is 530 ms.
			DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();
			animation.Duration = TimeSpan.FromMilliseconds(1060);
			animation.RepeatBehavior = RepeatBehavior.Forever;
			animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.Zero)));
			animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(530))));
			animation.Freeze();

			return animation;
		}

		private void OnCaretPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.Update();
		}

		private void Update()
		{
			Caret caret = _caret;

			this.Width = caret.Width;
			this.Height = caret.Height;
			this.Background = caret.Brush;
			_translateTransform.X = caret.PixelLocation.X;
			_translateTransform.Y = caret.PixelLocation.Y;

			if (caret.IsVisible)
			{
				this.Visibility = Visibility.Visible;

				// restart the blinking so that the caret shows solid right after it moves
				this.BeginAnimation(UIElement.OpacityProperty, s_blinkAnimation);
			}
			else
			{
				this.Visibility = Visibility.Collapsed;
				this.BeginAnimation(UIElement.OpacityProperty, null);
			}
		}

		#endregion //Methods
	}
}
