using System;
using System.IO;
using PRIRORIOLicenseService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// One licence home for the whole run (MESWLICENSE_HOME), holding the built plug-in stand-in
    /// for product 01 and its info files.
    /// </summary>
    public static class TestHome
    {
        public static readonly string Path = Create();

        public static string Streama { get { return System.IO.Path.Combine(Path, "Bin", "x86Streama"); } }
        public static string Conf { get { return System.IO.Path.Combine(Path, "Conf", "en"); } }

        private static string Create()
        {
            string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lichome-" + Guid.NewGuid().ToString("N"));
            string bin = System.IO.Path.Combine(home, "Bin", "x86Streama");
            Directory.CreateDirectory(bin);
            Directory.CreateDirectory(System.IO.Path.Combine(home, "Conf", "en"));
            File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stub", "if01.dll"), System.IO.Path.Combine(bin, "if01.dll"));
            File.WriteAllText(System.IO.Path.Combine(bin, "info01.dll"), "current");
            File.WriteAllText(System.IO.Path.Combine(bin, "info01_base.dll"), "base");
            Environment.SetEnvironmentVariable("MESWLICENSE_HOME", home);
            return home;
        }
    }

    /// <summary>
    /// Starts the service in this process on the fixed port; the tests that use it share it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public LicenseService Service = new LicenseService();

        public ServiceFixture()
        {
            Assert.NotNull(TestHome.Path);
            Service.StartService();
        }

        public void Dispose()
        {
            Service.EndService();
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
