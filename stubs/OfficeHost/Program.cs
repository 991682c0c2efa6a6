// Stand-in Office program: OfficeHost word|excel|powerpoint FILE
using System;
using System.Windows.Forms;

namespace OfficeHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("OfficeHost word|excel|powerpoint FILE");
                return 2;
            }
            Application.EnableVisualStyles();
            Application.Run(new RibbonForm(OfficeDocument.Open(args[0], args[1])));
            return 0;
        }
    }
}
