/*
 * Records the cantidad of one product, keyed by rubro and codmer, held at a position identified by
 * the same fields as sicom_stRack.
 */
namespace ElnoZa.WSRalbedex
{
    public class sicom_stUbicaciones
    {
        public int deposito { get; set; }
        public string rack { get; set; }
        public string columna { get; set; }
        public int fila { get; set; }
        public int altura { get; set; }
        public int rubro { get; set; }
        public string codmer { get; set; }
        public int cantidad { get; set; }
    }
}
