/*
 * Selection models for list UIs. SelectableItem carries an id, a title and an arbitrary target
 * object; SelectableConjugationTense adds active, middle and passive choices, each with its own
 * flag.
 */
namespace IxvaLia.Core.Models
{
    public class SelectableItem
    {
		public int Id { get; set; }

		public string Title { get; set; }

		public bool IsSelected { get; set; }

		public object TargetItem { get; set; }
    }

	public class SelectableVerbForm
	{
		public string Name { get; set; }

		public bool IsSelected { get; set; }
	}

	public class SelectableConjugationTense : SelectableVerbForm
	{
		public SelectableVoice Active { get; set; }

		public SelectableVoice Middle { get; set; }

		public SelectableVoice Passive { get; set; }

		/// <summary>
		/// Nested, so outside code names it SelectableConjugationTense.SelectableVoice; it does not
		/// derive from SelectableVerbForm.
		/// </summary>
		public class SelectableVoice
		{
			public string Name { get; set; }
			
			public bool IsSelected { get; set; }
		}
	}
}
