#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion Using Directives

namespace RGiesecke.DllExport
{
    /// <summary>
    /// A method having the <see cref="DllExportAttribute"/> will be converted during post build
    /// into a unmanaged dll export.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    internal class DllExportAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DllExportAttribute"/> class.
        /// </summary>
        public DllExportAttribute() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="DllExportAttribute"/> class.
        /// </summary>
        /// <param name="exportName">Name of the export. If <c>null</c> or empty the methods name is used.</param>
        public DllExportAttribute(string exportName)
            : this(exportName, CallingConvention.StdCall) {}

        /// <summary>
        /// Initializes a new instance of the <see cref="DllExportAttribute"/> class.
        /// </summary>
        /// <param name="exportName">Name of the export. If <c>null</c> or empty the methods name is used.</param>
        /// <param name="callingConvention">The calling convention.</param>
        public DllExportAttribute(string exportName, CallingConvention callingConvention)
        {
            ExportName = exportName;
            CallingConvention = callingConvention;
        }

        /// <summary>
        /// Gets or sets the calling convention.
        /// </summary>
        /// <value>The calling convention.</value>
        public CallingConvention CallingConvention { get; set; }

        /// <summary>
        /// Gets or sets the name of the export. If <c>null</c> or empty the methods name is used.
        /// </summary>
        /// <value>The name of the export.</value>
        public string ExportName { get; set; }
    }
}
