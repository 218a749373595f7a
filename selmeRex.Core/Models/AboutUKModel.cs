/*
 * Holds one label and value pair that is set once in the constructor and never changes.
 */
namespace selmeRex.Core.Models
{
    public class AboutUKModel
    {
        public AboutUKModel(string label,string value)
        {
            Label = label;
            Value = value;
        }
        
        public string Label { get; }

        public string Value { get; }        
    }
}
