using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure.DependencyResolution;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("Calderel.Tests.MarcoDePruebas", "Calderel.Tests")]

namespace Calderel.Tests
{
    /// <summary>
    /// Under Mono, the first HttpUtility call in the tests' AppDomain puts System.Web's configuration in
    /// place of Calderel.Tests.dll.config, so the SQLite provider registered there is read before any test runs.
    /// </summary>
    public class MarcoDePruebas : XunitTestFramework
    {
        public MarcoDePruebas(IMessageSink sink) : base(sink)
        {
            DbProviderFactories.GetFactoryClasses();
            DbConfiguration.DependencyResolver.GetService<DbProviderServices>("Devart.Data.SQLite");
            // System.Web's first use, here on one thread: from parallel tests it can fail with a NullReferenceException.
            System.Web.HttpUtility.UrlEncode("");
        }
    }
}
