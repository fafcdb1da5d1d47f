/*
 * Value order for this type: Low 0, Close 1 and High 2.
 */
namespace DravoTec.WinForms
{
	public enum HighLowClose
	{
		Low,
		Close,
		High
	}
}
