// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: the console program — starts the phone, prints the
// screen, then runs one command per line from stdin (typed or piped; EOF or "quit" ends) and prints the result.
using System.Text;
using selmeRex.Stubs.Host;

Console.OutputEncoding = Encoding.UTF8;
Console.InputEncoding = Encoding.UTF8;
var echo = Console.IsInputRedirected; // piped commands are echoed so the output reads like a session

using var host = new PhoneHost();
host.Start();
Write(string.Join("\n", host.TakeEvents().Append(host.Screen())));

while (true)
{
    if (!echo)
        Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null)
        break;
    if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith('#'))
        continue;
    if (echo)
        Console.WriteLine("> " + line);
    var output = host.Run(line);
    Write(output);
    if (host.QuitRequested)
        break;
}
return 0;

static void Write(string text)
{
    Console.Write(text.EndsWith('\n') || text.Length == 0 ? text : text + "\n");
    Console.Out.Flush();
}
