// Stand-in for the phone: the console is its screen and keyboard.
using System;
using System.Linq;

namespace Evravan.Phone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var phone = Phone.Start(args.FirstOrDefault());
            phone.Wait(1);
            Console.WriteLine(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                {
                    var answer = phone.Do(line);
                    if (answer != null)
                    {
                        Console.WriteLine(answer);
                    }
                    phone.Wait(0.5);
                }
                Console.WriteLine("----");
                Console.WriteLine(phone.Show());
            }
        }
    }
}
