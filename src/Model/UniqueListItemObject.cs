/*
 * Wraps one string for list display: ToString returns Text, and the parameterless constructor sets
 * Text to an empty string rather than null.
 */
namespace iSMP3Configurator.Model
{
    public class UniqueListItemObject
    {
        public string Text { get; set; }

        public UniqueListItemObject()
        {
            this.Text = string.Empty;
        }

        public UniqueListItemObject(string txt)
        {
            this.Text = txt;
        }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
