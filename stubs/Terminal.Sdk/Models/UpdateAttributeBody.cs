// Stand-in for the terminal server's SDK (Terminal.Sdk), which no package registry serves.
namespace Terminal.Sdk.Models
{
    public class UpdateAttributeBody
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
