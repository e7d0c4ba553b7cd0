// Stand-in for the game's server: serves a data folder over HTTP. GET /PATH?QUERY answers the file
// DATA/PATH/QUERY if there is one, else DATA/PATH, else 404; each request is printed. Requests sent
// through it as a proxy (absolute URLs) are answered the same way.
// Run: dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5000 --data example/server-data
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class GameServer
{
    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        string data = Path.GetFullPath(app.Configuration["data"] ?? "data");
        Console.WriteLine("server: serving " + data);
        app.Run(context =>
        {
            string path = Path.Combine(data, Uri.UnescapeDataString(context.Request.Path.Value.TrimStart('/')));
            string query = context.Request.QueryString.HasValue ? Path.Combine(path, context.Request.QueryString.Value.Substring(1)) : null;
            string file = query != null && File.Exists(query) ? query : path;
            bool found = File.Exists(file);
            Console.WriteLine("server: GET " + context.Request.Path + context.Request.QueryString + (found ? "" : " -> 404"));
            if (!found)
            {
                context.Response.StatusCode = 404;
                return System.Threading.Tasks.Task.CompletedTask;
            }
            context.Response.ContentLength = new FileInfo(file).Length;
            return context.Response.SendFileAsync(file);
        });
        return app;
    }
}
