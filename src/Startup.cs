using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using RendaZo.Services;
namespace RendaZo
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();
            // Singleton, so one MySQL connection serves all requests.
            services.AddSingleton<IMySQLDb, MySQLDb>();
            // Singleton, so token.txt is read once per process.
            services.AddSingleton<IAuthenToken, AuthenToken>();
            services.AddSingleton<IBridezoClass, BridezoClass>();
            // NhsoClass is transient, but it shares the singleton ISmartHealthID and therefore its
            // token.
            services.AddTransient<INhsoClass, NhsoClass>();
            services.AddSingleton<ISmartHealthID, SmartHealthID>();
            services.AddProblemDetails();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // Without a handler path, this relies on the problem details service registered
                // above.
                app.UseExceptionHandler();
            }

            // Routing must come before authorization and endpoints so both can see the matched
            // endpoint.
            app.UseRouting();

            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
        }
    }
}
