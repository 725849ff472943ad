/*
 * Hosts the AxFenriNor control on a form, then connects to the host and port from the arguments,
 * sends the third argument, receives, disconnects and prints each call's result.
 */
using System;
using System.Windows.Forms;

namespace FenriNorExample
{
    // Usage: FenriNorExample <host> <port> <command>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var form = new Form { Text = "FenriNor" };
            var fenriNor = new AxFenriNor.AxFenriNor();
            form.Controls.Add(fenriNor);
            // The calls wait for Shown because before the control is attached and created they
            // throw InvalidActiveXStateException.
            form.Shown += delegate
            {
                Console.WriteLine("ConnectTcp: " + fenriNor.ConnectTcp(args[0], short.Parse(args[1])));
                Console.WriteLine("Send: " + fenriNor.Send(args[2]));
                Console.WriteLine("Receive: " + fenriNor.Receive());
                Console.WriteLine("Disconnect: " + fenriNor.Disconnect());
                form.Close();
            };
            Application.Run(form);
        }
    }
}
