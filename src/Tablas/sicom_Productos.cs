/*
 * Holds a product keyed by rubro and codmer, with its barcode kept as a decimal.
 */
namespace ElnoZa.WSRalbedex
{
    public class sicom_Productos
    {
        public int rubro { get; set; }
        public string codmer { get; set; }
        public string nombre { get; set; }
        public string observac { get; set; }
        public decimal codbar { get; set; }
    }
}
