/*
 * Checks the GUI window framework against a running test game. Each test writes windows as XML
 * into the output's content folder and loads them through the window manager, with a creator
 * registered for the custom root type. It then drives them with pad presses through the runner.
 * The first test follows focus, spinners, hiding and close-on-cancel on a menu. The second follows
 * the result a dialog reports for each answer and for cancel. Window manager calls go inside the
 * runner's Do, and assertions read the state the game left after each press.
 */
using System;
using System.IO;
using Framework;
using Framework.Gui;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FrameworkTests
{
    public class WindowTests
    {
        /// <summary>
        /// Built for the "Custom" Type once its creator is registered; it always places itself on
        /// scene 0 and passes true for the base's last flag.
        /// </summary>
        class CCustomWindow : CWindow
        {
            public CCustomWindow(string name, Rectangle rect, int renderOrder)
                : base(name, rect, Framework.Gfx.CEngine.GetScene(0), renderOrder, true)
            {
            }
        }

        /// <summary>
        /// Wraps the given Window elements in a Windows root and writes them to
        /// Content/gui/&lt;name&gt;.xml under the test output, overwriting any earlier file of that
        /// name. It creates the folder first, then returns the backslash path that LoadWindow is
        /// given.
        /// </summary>
        static string Write(string name, string windows)
        {
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Content", "gui"));
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Content", "gui", name + ".xml"), "<Windows>" + windows + "</Windows>");
            return "Content\\gui\\" + name + ".xml";
        }

        /// <summary>
        /// Starts with a space so it can be appended straight after a window's last attribute.
        /// </summary>
        const string Font = " Font=\"fonts\\menu\" Color=\"200,200,200\"";

        [Fact]
        public void WindowsLoadFromXmlAndTheFocusMovesOverWhatCanTakeIt()
        {
            using var r = new GameRunner<CTestGame>(() => new CTestGame());
            // The root window comes first. The spinner has no X or Y, because ParentButton places
            // it beside button Two. The Unknown type has no creator.
            string file = Write("menu",
                "<Window Type=\"Custom\" Name=\"Menu\" X=\"0\" Y=\"0\" Width=\"1280\" Height=\"720\" RenderOrder=\"50\" CloseOnCancel=\"true\"/>" +
                "<Window Type=\"Label\" Name=\"Title\" X=\"0\" Y=\"0\" Width=\"400\" Height=\"40\" Text=\"MENU\"" + Font + "/>" +
                "<Window Type=\"Button\" Name=\"One\" X=\"100\" Y=\"100\" Width=\"300\" Height=\"40\" Text=\"ONE\" SelectedColor=\"255,255,0\"" + Font + "/>" +
                "<Window Type=\"Button\" Name=\"Two\" X=\"100\" Y=\"150\" Width=\"300\" Height=\"40\" Text=\"TWO\" SelectedColor=\"255,255,0\"" + Font + "/>" +
                "<Window Type=\"Spinner\" Name=\"Value\" ParentButton=\"Two\" Width=\"200\" Height=\"40\" Texts=\"A,B,C\" DefaultValue=\"1\"" + Font + "/>" +
                "<Window Type=\"Button\" Name=\"Three\" X=\"100\" Y=\"200\" Width=\"300\" Height=\"40\" Text=\"THREE\" SelectedColor=\"255,255,0\"" + Font + "/>" +
                "<Window Type=\"ProgressBar\" Name=\"Bar\" X=\"100\" Y=\"250\" Width=\"300\" Height=\"20\" EmptyTexture=\"gui\\textures\\ProgressEmpty\" FullTexture=\"gui\\textures\\ProgressFull\"/>" +
                "<Window Type=\"Unknown\" Name=\"Skipped\" X=\"0\" Y=\"0\" Width=\"1\" Height=\"1\" RenderOrder=\"0\"/>");

            CWindow menu = null;
            r.Do(g =>
            {
                // Must come before LoadWindow, or the root of Type "Custom" could not be built;
                // the callback receives the name, rectangle and render order read from the XML.
                CWindowManager.RegisterWindowCreatorCallback("Custom", (name, rect, order) => new CCustomWindow(name, rect, order));
                menu = CWindowManager.LoadWindow(file, 0);
            });

            // The first window is the root, of the registered type; the spinner hangs on its button,
            // to its right; an unknown type is left out.
            Assert.IsType<CCustomWindow>(menu);
            Assert.Same(menu, CWindowManager.GetWindow("Menu"));
            Assert.IsType<CLabel>(menu.GetChild("Title"));
            // The spinner is reached through its parent button, not the menu.
            CSpinner spinner = (CSpinner)menu.GetChild("Two").GetChild("Value");
            // DefaultValue counts from zero into Texts, so 1 picks "B" from "A,B,C".
            Assert.Equal("B", spinner.GetValueLabel());
            Assert.Null(menu.GetChild("Skipped"));

            // Opened, the focus starts on the first button and skips the label going round.
            int accepted = 0;
            r.Do(g =>
            {
                CWindowManager.SetAcceptCallback("Menu", "Three", () => accepted++);
                CWindowManager.OpenWindow("Menu");
            });
            // Up from One wraps to Three rather than to Bar, which comes later in the file, so the
            // progress bar takes no focus either.
            r.Press(Buttons.DPadUp);
            r.Press(Buttons.A);
            Assert.Equal(1, accepted);

            // Left and right turn the spinner of the focused button, wrapping round.
            r.Press(Buttons.DPadUp);
            // Focus is now on Two; its spinner goes B to C, then wraps from C back to A.
            r.Press(Buttons.DPadRight);
            r.Press(Buttons.DPadRight);
            Assert.Equal("A", spinner.GetValueLabel());

            // A hidden button is passed over; B closes a window made to close on cancel.
            r.Do(g =>
            {
                CWindowManager.HideChildWindow("Menu", "Three", true);
                CWindowManager.HideChildWindow("Menu", "Bar", true);
                spinner.Hide(true);
            });
            // With Three, Bar and the spinner hidden, two Downs and A leave the count at 1, so
            // Three is never focused.
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            Assert.Equal(1, accepted);
            // Closes the menu only because the root was loaded with CloseOnCancel="true".
            r.Press(Buttons.B);
            Assert.Equal(CWindow.EState.CLOSED, menu.GetState());

            // Reopened, what was hidden while it was open shows again.
            r.Do(g => CWindowManager.OpenWindow("Menu"));
            Assert.False(spinner.IsHidden());
            Assert.Equal(CWindow.EState.OPEN, spinner.GetState());
            Assert.Equal(CWindow.EState.OPEN, menu.GetChild("Bar").GetState());
            Assert.Equal(CWindow.EState.OPEN, menu.GetChild("Three").GetState());
        }

        [Fact]
        public void DialogReportsTheAnswerChosenAndCancelGivesTheLastOne()
        {
            using var r = new GameRunner<CTestGame>(() => new CTestGame());
            // One dialog has three answers and one has two, so the result of B can be compared
            // between them.
            string three = Write("three", "<Window Type=\"Dialog\" Name=\"Saved\" Message=\"Continue?\" Answer1=\"CONTINUE\" Answer2=\"RESTART\" Answer3=\"QUIT\"/>");
            string two = Write("two", "<Window Type=\"Dialog\" Name=\"Quit\" Message=\"Quit?\" Answer1=\"YES\" Answer2=\"NO\"/>");
            CDialog.EResult? result = null;
            r.Do(g =>
            {
                CWindowManager.LoadWindow(three, 0);
                CWindowManager.LoadWindow(two, 0);
                CWindowManager.SetDialogCallback("Saved", res => result = res);
                CWindowManager.SetDialogCallback("Quit", res => result = res);
                CWindowManager.OpenWindow("Saved");
            });
            // The dialog builds a child label named "Message" from its Message attribute.
            Assert.Equal("Continue?", ((CLabel)CWindowManager.GetChildWindow("Saved", "Message")).GetText());

            // Down then A chooses the second answer, RESTART, and the dialog reports CANCEL for it
            // and closes itself.
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            Assert.Equal(CDialog.EResult.CANCEL, result);
            Assert.Equal(CWindow.EState.CLOSED, CWindowManager.GetWindow("Saved").GetState());

            r.Do(g => CWindowManager.OpenWindow("Saved"));
            r.Press(Buttons.A);
            Assert.Equal(CDialog.EResult.OK, result);
            r.Do(g => CWindowManager.OpenWindow("Saved"));
            // B gives the result of the last answer: RESULT3 here, where there are three.
            r.Press(Buttons.B);
            Assert.Equal(CDialog.EResult.RESULT3, result);
            r.Do(g => CWindowManager.OpenWindow("Quit"));
            // With two answers, B reports CANCEL, the result of the second answer.
            r.Press(Buttons.B);
            Assert.Equal(CDialog.EResult.CANCEL, result);
        }
    }
}
