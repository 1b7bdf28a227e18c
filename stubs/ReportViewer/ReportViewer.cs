// Stand-in for Microsoft's ReportViewer control (Microsoft.Reporting.WinForms), which no package
// registry here serves. It is not a report renderer: RefreshReport reads the RDLC at ReportPath,
// refuses a data source or parameter that the RDLC does not declare, and otherwise shows the
// parameter values and the data source's rows in a grid. Printing is not rebuilt.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        public LocalReport LocalReport { get; } = new LocalReport();

        public void RefreshReport()
        {
            Controls.Clear();
            try
            {
                XDocument rdl = XDocument.Load(LocalReport.ReportPath);
                CheckDeclared(rdl, "ReportParameter", LocalReport.Parameters.Select(p => p.Name));
                CheckDeclared(rdl, "DataSet", LocalReport.DataSources.Select(d => d.Name));

                foreach (ReportDataSource source in LocalReport.DataSources)
                {
                    Controls.Add(new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = source.Value });
                }
                // Docked to the top, the last one added stands first.
                foreach (ReportParameter parameter in Enumerable.Reverse(LocalReport.Parameters))
                {
                    Controls.Add(new Label { Dock = DockStyle.Top, Text = string.Join(", ", parameter.Values) });
                }
            }
            catch (Exception ex)
            {
                Controls.Add(new Label { Dock = DockStyle.Fill, Text = ex.Message });
            }
        }

        private static void CheckDeclared(XDocument rdl, string element, IEnumerable<string> names)
        {
            var declared = rdl.Descendants().Where(e => e.Name.LocalName == element).Select(e => (string)e.Attribute("Name")).ToList();
            foreach (string name in names)
            {
                if (!declared.Contains(name))
                {
                    throw new InvalidOperationException("The report does not declare the " + element + " '" + name + "'.");
                }
            }
        }
    }

    public class LocalReport
    {
        public string ReportPath { get; set; }

        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        internal List<ReportParameter> Parameters { get; } = new List<ReportParameter>();

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            Parameters.AddRange(parameters);
        }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; }

        public DataTable Value { get; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new[] { value };
        }

        public string Name { get; }

        public string[] Values { get; }
    }
}
