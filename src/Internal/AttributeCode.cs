/*
 * Codes for series and point attributes, numbered from zero in declaration order. Underscored
 * names group the Line, Border and PointLabels settings.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace DravoTec.WinForms.Internal
{
	public enum AttributeCode
	{
		BarShape,
		MarkerShape,
		MarkerSize,
		Picture,
		Volume,
		Line_Width,
		Line_Style,
		Border_Width,
		Border_Style,
		Border_Color,
		PointLabels_Alignment,
		PointLabels_Angle,
		FillMode,
		Border_Effect,
		Color,
		AlternateColor,
		Link,
		MarkerStep,
		Stacked,
		AxisY,
		AxisX,
		Gallery,
		Pattern,
		Visible,
		Border_Visible,
		PointLabels_Visible,
		SeparateSlice,
		PointLabels_TextColor,
		PointLabels_BackColor,
		PointLabels_BorderColor,
		PointLabels_BorderWidth,
		PointLabels_Font,
		Tag,
		Text,
		Line_StartCap,
		Line_EndCap,
		Border_BetweenSegments,
		MarkerFont,
		PointLabels_LineAlignment,
		PointLabels_Offset,
		PointLabels_Format,
		PointLabels_RichText,
		Border_UseForLines,
		/// <summary>
		/// Being last, DelayedMultiMask is 43. Inserting a member anywhere earlier shifts every
		/// value after it.
		/// </summary>
		DelayedMultiMask
	}
}
