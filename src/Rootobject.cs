/*
 * Plain holder of three string properties, with no behavior.
 */
namespace soundapp
{
    public class Rootobject
    {
        public string num { get; set; }
        public string num1 { get; set; }
        public string num2 { get; set; }
    }
}
