/*
 * Contract for objects written out as CSV headers and values, and loaded back from values.
 */
namespace ZalmeMex.Features.Csv
{
	public interface ICsv
	{
		string[] GetHeaders();

		string[] GetValues();

		void LoadValues(string[] values);
	}
}
