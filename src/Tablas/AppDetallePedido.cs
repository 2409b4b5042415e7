namespace ElnoZa.WSRalbedex
{
    /// <summary>
    /// One order line as the preparation grid shows it: quantities, name and locations already
    /// formatted as text by the server.
    /// </summary>
    public class AppDetallePedido
    {
        public int item { get; set; }
        public string cantidades { get; set; }
        public string nombre { get; set; }
        public string ubicaciones { get; set; }
    }
}
