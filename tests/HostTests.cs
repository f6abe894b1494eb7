/*
 * Plays a typed session through Host.Run commands and checks the text screen dumps they return.
 * Console output is sent to a StringWriter for the session so that the test can check that no
 * exception text was printed; the finally block puts the real writer back even when an assertion
 * fails.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Example;
using Xunit;

public class HostTests
{
    private static int Score(string screen)
    {
        // Returns the digits quoted after "text scoreTxt:" in a dump; if no such text is present
        // the group is empty and int.Parse throws a FormatException.
        return int.Parse(Regex.Match(screen, "text scoreTxt: \"(\\d+)\"").Groups[1].Value);
    }

    [Fact]
    public void TypedSessionFromLaunchShowsIntroRunEnemiesAndPause()
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Host.Boot();
            string intro = Host.Screen();
            string menu = Host.Run("wait 6");
            Host.Run("press UpArrow");
            string early = Host.Run("wait 5");
            string run = Host.Run("wait 15");
            Host.Run("press Escape");
            string paused = Host.Run("wait 1");

            Assert.Contains("intro: game logo 1.00", intro);
            Assert.Contains("screen: InGame  modal: none", menu);
            Assert.Contains("button InGameScreen.StartGame: pressable", menu);
            // The score must already be above zero 5 s after pressing UpArrow and must be higher
            // again 15 s later.
            Assert.True(Score(run) > Score(early) && Score(early) > 0);
            Assert.Matches("world:.* Enemy\\w+\\(Clone\\) \\(", run);
            Assert.Contains("modal: ModalPause", paused);
            Assert.StartsWith("unknown command: jump", Host.Run("jump"));
            Assert.DoesNotContain("Exception", log.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
