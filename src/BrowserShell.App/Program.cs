/*
 * Validates the command-line arguments, showing usage help when too few are given; otherwise it
 * runs a WPF application with a BrowserWindow built from the name and start address.
 */
using System;
using System.Windows;
using BrowserShell.Core;

namespace BrowserShell.App
{
    public static class Program
    {
        /// <summary>
        /// WPF requires a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Any arguments after the first two are ignored.
            if (args.Length < 2)
            {
                MessageBox.Show(
                    "Uso: BrowserShell.App <nome do aplicativo> <endereco inicial>\n" +
                    "Exemplo: BrowserShell.App \"Minha Loja\" https://www.exemplo.com.br",
                    "BrowserShell", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // A janela principal fecha o programa ao chamar Close()
            new Application().Run(new BrowserWindow(args[0], args[1]));
        }
    }
}
