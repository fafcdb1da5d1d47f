/*
 * Value order for this type: Low 0, Open 1, Close 2 and High 3.
 */
namespace DravoTec.WinForms
{
	public enum OpenHighLowClose
	{
		Low,
		Open,
		Close,
		High
	}
}
