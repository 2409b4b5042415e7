/*
 * Holds one stock query result: a quantity and its locations as text.
 */
namespace ElnoZa.WSRalbedex
{
    public class AppConsultaStock
    {
        public int Stock { get; set; }
        public string ubicaciones { get; set; }


    }
}
