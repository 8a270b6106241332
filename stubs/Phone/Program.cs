// Stand-in for the phone: the console is its screen and keyboard.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Evravan.Phone
{
    public static class Program
    {
        /// <summary>
        /// What the app and the stand-ins write on the console: on a phone that is the logcat, so it
        /// goes to standard error; only the controller stand-in's lines stay beside the screens.
        /// </summary>
        private sealed class Logcat : TextWriter
        {
            private readonly TextWriter _screen;

            public Logcat(TextWriter screen) => _screen = screen;

            public override Encoding Encoding => Console.Error.Encoding;

            public override void Write(char value) => Console.Error.Write(value);

            public override void Write(string value) => Console.Error.Write(value);

            public override void WriteLine(string value) =>
                (value != null && value.StartsWith("[Controller] ") ? _screen : Console.Error).WriteLine(value);
        }

        public static void Main(string[] args)
        {
            var screen = Console.Out;
            Console.SetOut(new Logcat(screen));
            var phone = Phone.Start(args.FirstOrDefault());
            phone.Wait(1);
            screen.WriteLine(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                {
                    var answer = phone.Do(line);
                    if (answer != null)
                    {
                        screen.WriteLine(answer);
                    }
                    phone.Wait(0.5);
                }
                screen.WriteLine("----");
                screen.WriteLine(phone.Show());
            }
        }
    }
}
