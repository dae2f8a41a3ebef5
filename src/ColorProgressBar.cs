using System.Windows.Forms;

namespace PrireLor
{
	/// <summary>
	/// The progress bar that the importers and the exporter step once per line or card.
	/// </summary>
	public class ColorProgressBar : ProgressBar
	{
	}
}
