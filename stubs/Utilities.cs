// Stand-in for the host CMS's utilities: timing, logging, template loading and a colour picker.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;

namespace Telerik.Utilities
{
    /// <summary>
    /// Times a block of code and writes the time to the trace.
    /// </summary>
    public sealed class CodeBenchmark : IDisposable
    {
        private readonly Stopwatch watch = Stopwatch.StartNew();
        private readonly string name;

        private CodeBenchmark(string name)
        {
            this.name = name;
        }

        public static CodeBenchmark Start()
        {
            return new CodeBenchmark(new StackFrame(1).GetMethod().Name);
        }

        public void Dispose()
        {
            Trace.WriteLine(string.Format("{0}: {1} ms", this.name, this.watch.ElapsedMilliseconds));
        }
    }
}

namespace Telerik.Framework
{
    /// <summary>
    /// The host's error log; here the trace.
    /// </summary>
    public static class Log
    {
        public static void Exception(Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}

namespace Telerik.Framework.Web
{
    public static class ControlUtils
    {
        /// <summary>
        /// The template at the path, when it exists, else a new T.
        /// </summary>
        public static ITemplate GetTemplate<T>(string path) where T : ITemplate, new()
        {
            Page page = HttpContext.Current == null ? null : HttpContext.Current.CurrentHandler as Page;
            if (page != null && !string.IsNullOrEmpty(path) && System.IO.File.Exists(HostingEnvironment.MapPath(path)))
                return page.LoadTemplate(path);
            return new T();
        }
    }

    /// <summary>
    /// The older colour picker: the same control under its old property name.
    /// </summary>
    public class ColorPicker : Telerik.Web.UI.RadColorPicker
    {
        public Color Color
        {
            get { return this.SelectedColor; }
            set { this.SelectedColor = value; }
        }
    }
}
