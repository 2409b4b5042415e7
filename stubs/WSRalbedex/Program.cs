// Stand-in for the company's WSRalbedex server: serves WSPedidos.asmx with SoapCore on the URL
// given with --urls (default http://localhost:5080), over the data of seed.json held in memory.
using System.Text.Json;
using ElnoZa.WSRalbedex;
using SoapCore;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://localhost:5080");
builder.Services.AddSoapCore();
var datos = JsonSerializer.Deserialize<Datos>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
builder.Services.AddSingleton(new WSPedidos(datos));
var app = builder.Build();
app.UseRouting();
app.UseEndpoints(endpoints => endpoints.UseSoapEndpoint<WSPedidos>("/WSPedidos.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer));
app.Run();

/// <summary>The tables of the company's database that the operations read and write.</summary>
public class Datos
{
    public List<secUsuarios> Usuarios { get; set; }
    public List<sicom_Productos> Productos { get; set; }
    public List<sicom_stRack> Racks { get; set; }
    public List<sicom_stUbicaciones> Stock { get; set; }
    public List<sicom_Pedidos> Pedidos { get; set; }
    public List<sicom_PedidosDetalle> Detalles { get; set; }
}
