// The app end to end: the example host (a child process) on the room server stand-in, driven by typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Tests.RoomServer;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// xUnit makes the class fixture once and shares it with every test here, so one room server
    /// serves them all. The tests use distinct room numbers (31, 51, 61), so no test creates a room
    /// another test already holds.
    /// </summary>
    public class AppTests : IClassFixture<RoomServerFixture>
    {
        private readonly string _url;

        /// <summary>
        /// xUnit passes in the shared fixture; only its URL is kept, and each test hands it to the
        /// host processes it starts.
        /// </summary>
        public AppTests(RoomServerFixture server)
        {
            _url = server.Url;
        }

        [Fact]
        public void StartShowsTheMainMenuWhichLeadsToBothMenusAndQuits()
        {
            using var host = new HostProcess(_url);
            // The labels are translated from the sheets the remote config loaded from the server.
            var screen = At(host, "MenuPanel");
            Assert.Contains("Title \"Главное меню\"", screen);
            Assert.Contains("Text \"Я психолог\"", screen);
            // Both menus, back from each, and quit.
            host.Send("click MenuPanel/_connectAsPsychologist");
            At(host, "MenuPsychologistPanel");
            host.Send("click MenuPsychologistPanel/_backButton");
            At(host, "MenuPanel");
            host.Send("click MenuPanel/_connectAsClient");
            At(host, "MenuClientPanel");
            host.Send("click MenuClientPanel/_backButton");
            At(host, "MenuPanel");
            host.Send("click MenuPanel/_exitAppClick");
            Assert.True(host.Exited());
        }

        [Fact]
        public void TherapistCreatesOrJoinsARoomAndIsToldWhatIsWrong()
        {
            using var first = new HostProcess(_url);
            using var second = new HostProcess(_url);
            // The room number must be a number.
            At(first, "MenuPanel");
            // Send runs its commands in order: open the therapist menu, type "3a", press create.
            // Since "3a" is not a number, the log must show the number error.
            first.Send("click MenuPanel/_connectAsPsychologist", "type MenuPsychologistPanel/_inputRoom 3a", "click MenuPsychologistPanel/_createClick");
            first.Until("_log \"Введите корректный номер комнаты\"");
            first.Send("type MenuPsychologistPanel/_inputRoom 31", "click MenuPsychologistPanel/_createClick");
            // Equality with "AppPanel" means the room view replaced the menu rather than appearing
            // beside it.
            Assert.Equal("AppPanel", Panels(first.Until("_roomIdText \"Комната: 31\"")));
            // Joining with nothing chosen; a taken number gives the server's error; then a room picked from the list, then a typed one.
            At(second, "MenuPanel");
            // Pressing connect with no room typed or picked must give the "choose or enter"
            // message.
            second.Send("click MenuPanel/_connectAsPsychologist", "click MenuPsychologistPanel/_connectClick");
            second.Until("_log \"Выберите или введите номер комнаты\"");
            // Creating 31 again while the first host holds it must fail. The wait also needs 31 in
            // the room list, since its index there drives the select below.
            second.Send("type MenuPsychologistPanel/_inputRoom 31", "click MenuPsychologistPanel/_createClick");
            var screen = second.Until(s => s.Contains("31 уже существует") && Options(s).Contains("31"), "the server's error");
            // Typing with no text empties the room field, so the join uses the dropdown choice.
            // The index is 31's place in the printed options, for example 1 for "[29 | 31]".
            second.Send("type MenuPsychologistPanel/_inputRoom", $"select MenuPsychologistPanel/_upPanel/_dropdownRooms {Options(screen).IndexOf("31")}",
                "click MenuPsychologistPanel/_connectClick");
            second.Until("_roomIdText \"Комната: 31\"");
            // The first host's count of other users goes to 1 when the second host joins and back
            // to 0 after it leaves. The rejoin below then uses a typed number instead of the list.
            first.Until("_clientsText \"1\"");
            second.Send("click AppPanel/_exitButton");
            At(second, "MenuPanel");
            first.Until("_clientsText \"0\"");
            second.Send("click MenuPanel/_connectAsPsychologist", "type MenuPsychologistPanel/_inputRoom 31", "click MenuPsychologistPanel/_connectClick");
            Assert.Equal("AppPanel", Panels(second.Until("_roomIdText \"Комната: 31\"")));
        }

        [Fact]
        public void ClientJoinsWithThePasswordAndFollowsTheTherapist()
        {
            using var therapist = new HostProcess(_url);
            using var client = new HostProcess(_url);
            At(therapist, "MenuPanel");
            // The therapist creates room 51 with the password "pw", which the client must then
            // give.
            therapist.Send("click MenuPanel/_connectAsPsychologist", "type MenuPsychologistPanel/_inputRoom 51",
                "type MenuPsychologistPanel/_inputPassword pw", "click MenuPsychologistPanel/_createClick");
            therapist.Until("Комната: 51");
            // Nothing picked; the room with a password shows its field; an empty, a wrong, then the right password.
            At(client, "MenuPanel");
            client.Send("click MenuPanel/_connectAsClient", "click MenuClientPanel/_connectClick");
            var screen = client.Until(s => s.Contains("Выберите комнату из списка") && Options(s).Contains("51"), "room 51 listed");
            // No password field is drawn before a room is picked; it appears only once room 51,
            // which has a password, is selected.
            Assert.DoesNotContain("_inputPassword", screen);
            client.Send($"select MenuClientPanel/_upPanel/_dropdownRooms {Options(screen).IndexOf("51")}");
            client.Until("_inputPassword");
            // Connect is tried with the field empty, then with "xx", then with "pw". Each wrong
            // try must give its own log message, and only the last opens AppClientPanel.
            client.Send("click MenuClientPanel/_connectClick");
            client.Until("_log \"Введите пароль\"");
            client.Send("type MenuClientPanel/_downPanel/_inputPassword xx", "click MenuClientPanel/_connectClick");
            client.Until("_log \"Неверный пароль\"");
            client.Send("type MenuClientPanel/_downPanel/_inputPassword pw", "click MenuClientPanel/_connectClick");
            Assert.Equal("AppClientPanel", Panels(client.Until("_roomIdText \"Комната: 51\"")));
            // The client follows the session; the therapist sees the count of other users and the connection dot.
            therapist.Until("_clientsText \"1\"", "_connectAlertCircle #00FF00FF");
            // The therapist picks sound 2, volume 0.4 and colour 2, then starts with the timer
            // popup's defaults. The client must mirror the circle colour and the listener volume.
            therapist.Send("click AppPanel/_dynamicButtonsContainer/SoundButtonView[2]", "slide AppPanel/_volumeSlider 0.4", "click AppPanel/_colorsClick",
                "click AppPanel/_dynamicButtonsContainer/ColorButtonView[2]", "click AppPanel/_startStopButton", "click AppPanel/_timerPopup/_confirmTimerClick");
            // Position is read once the colour has arrived. The next wait needs the slider value
            // to differ from it and Sounds("cotton") to be above zero.
            var position = Position(client.Until("_circle #00FF00FF", "[listener] volume 0.4"));
            client.Until(s => Position(s) != position && client.Sounds("cotton") > 0, "the circle moving and the picked sound");
            client.Send("click AppClientPanel/_panel/_toggleSoundButton");
            client.Until("Text \"Звук ВКЛ\"");
            // The cotton count taken after the toggle must be unchanged 1.5 s later, so no new
            // cotton plays are counted while the toggle is on.
            var heard = client.Sounds("cotton");
            Thread.Sleep(1500);
            Assert.Equal(heard, client.Sounds("cotton"));
            // The hide button toggles: the first press marks _panel hidden, and the second must
            // leave no "hidden" anywhere on the screen.
            client.Send("click AppClientPanel/_hidedButton");
            client.Until("_panel hidden");
            client.Send("click AppClientPanel/_hidedButton");
            client.Until(s => !s.Contains("hidden"), "the panel shown again");
            client.Send("click AppClientPanel/_panel/_exitButton");
            At(client, "MenuPanel");
            therapist.Until("_clientsText \"0\"", "_connectAlertCircle #FF0000FF");
        }

        [Fact]
        public void TherapistRunsTimedSessionsAndSetsTheControls()
        {
            using var host = new HostProcess(_url);
            At(host, "MenuPanel");
            host.Send("click MenuPanel/_connectAsPsychologist", "type MenuPsychologistPanel/_inputRoom 61", "click MenuPsychologistPanel/_createClick");
            host.Until("Комната: 61");
            // The timer fields take digits only, 0 to 59; both empty mean 1:30.
            host.Send("click AppPanel/_startStopButton", "type AppPanel/_timerPopup/_min 5x9", "type AppPanel/_timerPopup/_sec 6x0");
            host.Until("_min input \"59\"", "_sec input \"6\"");
            // Both fields are emptied before confirming, so the run uses the default length.
            // Reaching 00:01 only shows that the timer counts and that the popup has closed.
            host.Send("type AppPanel/_timerPopup/_min", "type AppPanel/_timerPopup/_sec", "click AppPanel/_timerPopup/_confirmTimerClick");
            Assert.DoesNotContain("_timerPopup", host.Until("Text \"Остановить\"", "_timerText \"00:01\""));
            // Stop, reset, then start again. The third click opens the popup, which must show the
            // 1 and 30 defaults, with the passes and the timer back at zero.
            host.Send("click AppPanel/_startStopButton", "click AppPanel/_resetButton", "click AppPanel/_startStopButton");
            host.Until("Text \"Начать\"", "Пасы: 0", "_timerText \"00:00\"", "_min input \"1\"", "_sec input \"30\"");
            // A 3-second run at speed 2 ends by itself, with the passes and the timer from the server.
            host.Send("slide AppPanel/_speedSlider 2", "type AppPanel/_timerPopup/_min", "type AppPanel/_timerPopup/_sec 3",
                "click AppPanel/_timerPopup/_confirmTimerClick");
            // Emptying the minutes and typing 3 seconds sets the run's length. The wait needs the
            // start label back, the timer at 00:03 and the speed label at 2.0.
            var screen = host.Until("Text \"Начать\"", "_timerText \"00:03\"", "Скорость: 2.0");
            // InRange is inclusive, so the number read from the "Пасы: N" label must be 5 or 6.
            Assert.InRange(int.Parse(Regex.Match(screen, "Пасы: (\\d+)").Groups[1].Value), 5, 6);
            // Volume, the sound and colour pickers, local mute, exit.
            host.Send("slide AppPanel/_volumeSlider 0.5");
            // The label and the listener line must both show 0.5 before the pickers are tried.
            screen = host.Until("Громкость: 0.5", "[listener] volume 0.5");
            // SoundButtonView[0] starts as the selected sound. Picking [11] must move the mark to
            // the button labelled Сверчок and off [0].
            Assert.Contains("_selected", Block(screen, "SoundButtonView[0]"));
            host.Send("click AppPanel/_dynamicButtonsContainer/SoundButtonView[11]");
            screen = host.Until(s => Block(s, "SoundButtonView[11]").Contains("_selected"), "the picked sound marked");
            Assert.Contains("\"Сверчок\"", Block(screen, "SoundButtonView[11]"));
            Assert.DoesNotContain("_selected", Block(screen, "SoundButtonView[0]"));
            // Opening the colour picker swaps the container to ColorButtonView entries, so no
            // SoundButtonView may remain. Colour 1 turns the circle #FF0000FF.
            host.Send("click AppPanel/_colorsClick", "click AppPanel/_dynamicButtonsContainer/ColorButtonView[1]");
            screen = host.Until("_circle #FF0000FF");
            Assert.Contains("_selected", Block(screen, "ColorButtonView[1]"));
            Assert.DoesNotContain("SoundButtonView", screen);
            // After the local mute the volume label moves to 0.2 while the listener line still
            // reads 0.5. So volume changes made while muted must not reach the listener.
            host.Send("click AppPanel/_toggleSoundButton", "slide AppPanel/_volumeSlider 0.2");
            Assert.Contains("[listener] volume 0.5", host.Until("Text \"Звук ВКЛ\"", "Громкость: 0.2"));
            host.Send("click AppPanel/_exitButton");
            At(host, "MenuPanel");
        }

        /// <summary>
        /// Waits until the shown views are exactly that one panel, using the panel name as the
        /// wait's description.
        /// </summary>
        private static string At(HostProcess host, string panel) => host.Until(s => Panels(s) == panel, panel);

        // The views shown: the lines that are not indented.
        private static string Panels(string screen) =>
            string.Join(",", screen.Split('\n').Where(l => l.Length > 0 && !char.IsWhiteSpace(l[0]) && l[0] != '[').Select(l => l.Split(' ')[0].Trim()));

        /// <summary>
        /// Takes the text between the brackets after "_dropdownRooms dropdown" and splits it on " |
        /// ". "[31 | 51]" gives 31 and 51. A screen without the dropdown gives one empty string, so
        /// Contains finds no room.
        /// </summary>
        private static List<string> Options(string screen) =>
            Regex.Match(screen, @"_dropdownRooms dropdown \[(.*)\]").Groups[1].Value.Split(" | ").ToList();

        /// <summary>
        /// Gives the first word after "_slider slider", or an empty string when that line is
        /// missing.
        /// </summary>
        private static string Position(string screen) => Regex.Match(screen, @"_slider slider (\S+)").Groups[1].Value;

        // The object's line and the lines of everything under it.
        private static string Block(string screen, string name)
        {
            var lines = screen.Split('\n');
            // The start line is the one whose trimmed text is the name, or begins with the name
            // and a space, so "SoundButtonView[1]" doesn't match "SoundButtonView[11]".
            var start = Array.FindIndex(lines, l => l.Trim() == name || l.TrimStart().StartsWith(name + " "));
            var end = start + 1;
            // Later lines belong to the block while they are indented deeper than the start line;
            // the first line at its depth or shallower ends it.
            while (start >= 0 && end < lines.Length && lines[end].Length - lines[end].TrimStart().Length > lines[start].Length - lines[start].TrimStart().Length)
            {
                end++;
            }
            // A name that isn't found gives "" rather than slicing from -1.
            return start < 0 ? "" : string.Join("\n", lines[start..end]);
        }
    }
}
