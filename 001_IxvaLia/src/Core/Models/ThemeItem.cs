/*
 * One theme choice with its active flag; Name is settable only within this assembly.
 */
namespace IxvaLia.Core.Models
{
    public class ThemeItem
    {
        public bool IsActive { get; set; }

        public SanTheme Theme { get; set; }

        public string Name { get; internal set; }
    }
}
