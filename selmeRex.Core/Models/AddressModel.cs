/*
 * Holds one address entry as a numeric id and a name.
 */
namespace selmeRex.Core.Models
{
    public class AddressModel
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
