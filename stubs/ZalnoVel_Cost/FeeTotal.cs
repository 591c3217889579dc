// 替身(stand-in): ZalnoVel_Cost.FeeTotal is a form of another program (assembly ZalnoVel_Cost)
// that is not part of this library. Form.TestMethod opens it by name; this stand-in holds only
// what TestMethod uses: a TELLEVAN.Windows.Forms.Form with the public field optionItem.
namespace ZalnoVel_Cost
{
	public class FeeTotal : TELLEVAN.Windows.Forms.Form
	{
		public string optionItem;
	}
}
