// Stand-in for the ConsoleWriter library (a console output check): writes lines naming itself.
using System;

namespace ConsoleWriter
{
    public static class Class1
    {
        public static void WriteLines()
        {
            var name = typeof(Class1).Assembly.GetName();
            Console.WriteLine(typeof(Class1).FullName + "." + nameof(WriteLines));
            Console.WriteLine(name.Name + " " + name.Version);
        }
    }
}
