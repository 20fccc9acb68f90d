/*
 * Tests the sign-in screen through Host clicks and the Host.Show dump: the panels on start, the
 * remember toggles kept across restarts, sign-in with its profile and refusals, waiting on the
 * web, and the four registration steps with their local and server checks. Play.Fresh starts over;
 * with keepPrefs the saved preferences survive the restart. Next types a field, presses Next and
 * waits for the step or a message, and Message reads the registration message line from the dump.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The sign-in screen (SFSLogin): the panels on start, sign-in and registration.
public class SignInTests
{
    [Fact]
    public void PanelsOnStartFollowTheRememberToggles()
    {
        // A fresh start shows the welcome panel, with the create-account button and no login
        // field.
        Play.Fresh();
        Assert.Contains("[uiButtonCreateAccount]", Host.Show());
        Assert.DoesNotContain("uiFieldLogin", Host.Show());

        // The password is kept only with both toggles on; with no login kept, the welcome panel comes back.
        foreach (var (login, password, seen) in new[]
        {
            (true, true, new[] { "[x] uiToggleRememberLogin", "uiFieldLogin = \"tomsmith\"", "[x] uiToggleRememberPassword", "uiFieldPassword = \"secret123\"" }),
            (true, false, new[] { "[x] uiToggleRememberLogin", "uiFieldLogin = \"tomsmith\"", "[ ] uiToggleRememberPassword", "uiFieldPassword = \"\"" }),
            (false, true, new[] { "[uiButtonCreateAccount]" }),
        })
        {
            // No account exists, so login fails; the toggles and fields seen after the restart are
            // saved on the click itself, whatever the sign-in result.
            Host.Click("uiButtonSignIn");
            Host.Toggle("uiToggleRememberLogin", login);
            Host.Toggle("uiToggleRememberPassword", password);
            Host.Type("uiFieldLogin", "tomsmith");
            Host.Type("uiFieldPassword", "secret123");
            Host.Click("uiButtonLogin");

            Play.Fresh(keepPrefs: true);

            foreach (string line in seen) Assert.Contains(line, Host.Show());
            // The sign-in panel, with its login field, comes back only when the login was
            // remembered; otherwise the welcome panel shows.
            Assert.Equal(login, Host.Show().Contains("uiFieldLogin"));
        }
        Host.Click("uiButtonSignIn");
        // The last round had remember-login off, so opening the sign-in panel shows an empty
        // password.
        Assert.Contains("uiFieldPassword = \"\"", Host.Show());
    }

    [Fact]
    public void SignInReachesTheCityWithTheProfile()
    {
        Play.Fresh();
        Play.Account("tomsmith", "secret123");
        Play.Account("annalee2", "secret123", gender: 2);
        string session = Play.Web("uty_SignIn", new Dictionary<string, string> { ["ul"] = "tomsmith", ["up"] = "secret123" });
        Play.Web("uty_AvtrSaveSkin", new Dictionary<string, string> { ["i"] = "1", ["s"] = "3" }, session);
        Play.Web("uty_FAdd", new Dictionary<string, string> { ["n"] = "annalee2" }, session);

        Play.SignIn("tomsmith", "secret123");

        // A new account starts with 25 cash and 300 coins, and the skin saved through the web (3)
        // is loaded into description 1.
        Assert.Contains("guiCashValueText: 25", Host.Show());
        Assert.Contains("guiCoinsValueText: 300", Host.Show());
        Assert.Equal(1, MyGeneralVarsContainer.myGender);
        Assert.Equal(3, MyAvatarDescriptions.GetSkinFromDescription(1));
        Assert.NotEmpty(MyClothesListClass.myClothesList);
        Assert.NotEmpty(ShopAvatarItemListClass.shopAvatarClothesList);
        Assert.Contains(MyGeneralVarsContainer.FriendList.Values, friend => friend.myName == "annalee2");
    }

    [Fact]
    public void SignInRefusedForANameLoggedInOrAWrongPassword()
    {
        Play.Fresh();
        Play.Account("annalee2", "secret123", gender: 2);
        // A client signs in as tomsmith first, so the game's own login with that name is refused
        // as already logged in.
        Play.Other("tomsmith");

        Play.Login("tomsmith", "secret123");
        Play.Until(() => Host.Show().Contains("StatusField: Login error: tomsmith is already logged in"));
        // After a refusal the login button is offered again.
        Assert.Contains("[uiButtonLogin]", Host.Show());

        Play.Login("annalee2", "wrongpass");
        Play.Until(() => Host.Show().Contains("StatusField: Login error: Wrong user name or password"));
        Assert.Equal("SceneLogin", Host.Scene);

        // After a wrong password the same screen can retry with only the password retyped.
        Host.Type("uiFieldPassword", "secret123"); // the retry in the same run reaches the city
        Host.Click("uiButtonLogin");
        Play.Until(() => Host.Scene == "SceneCity");
    }

    [Fact]
    public void ASignInWaitsForTheServerAddressAndAFailedConnectGivesTheButtonBack()
    {
        Play.Fresh();
        Play.Account("tomsmith", "secret123");
        string world = EngineHost.WebUrl;
        // Web services with their own URL, whose game server port is closed, so the connect fails
        // while the address lookup succeeds.
        var elsewhere = new WebServer.WebServices(0, "127.0.0.1", Play.ClosedPort(), Host.Zone); // its game server answers no connect
        try
        {
            EngineHost.WebUrl = elsewhere.Url;
            Host.Load("SceneLogin");
            Play.Login("tomsmith", "secret123");
            Play.Until(() => Host.Show().Contains("StatusField: Connection callback got: False"));
            Assert.Contains("[uiButtonLogin]", Host.Show());
        }
        finally
        {
            // The other web services are stopped and the URL restored even when an assertion
            // fails.
            elsewhere.Stop();
            EngineHost.WebUrl = world;
        }

        // The login is pressed while a web request is held, so the address request queues behind
        // it; only after the hold ends does the sign-in go on to the city.
        Play.WhileTheWebWaits(() =>
        {
            Host.Load("SceneLogin"); // its request for the game server's address waits behind the held one
            Play.Login("tomsmith", "secret123");
            Host.Wait(0.5f);
        });
        Play.Until(() => Host.Scene == "SceneCity");
    }

    [Fact]
    public void RegisterMakesAnAccountThatSignsIn()
    {
        Play.Fresh();
        Host.Click("uiButtonCreateAccount");
        Host.Toggle("uiToggleGenderFemale");
        Next(null, 2);
        Next("uiFieldRegUsername", 3, "annalee2");
        Host.Type("uiFieldRegPassword", "secret123");
        Next("uiFieldRegPasswordRepeat", 4, "secret123");
        Host.Type("uiFieldRegEmail", "anna@example.org");

        // A network error on the last request goes back to the first step with a message; the panel can be left, or gone through again.
        string world = EngineHost.WebUrl;
        try
        {
            Play.WhileTheWebWaits(() =>
            {
                Host.Click("uiButtonRegNext"); // the e-mail check waits; the request after it finds no server
                Host.Wait(0.2f);
                // The URL is switched while the e-mail check is held, so the request after it goes
                // to a closed port and fails.
                EngineHost.WebUrl = "http://127.0.0.1:" + Play.ClosedPort();
            });
            // Texts may contain line breaks, but Message reads one dump line, so line breaks are
            // replaced by spaces before matching; the same holds in Next.
            Play.Until(() => Message().Contains(MyLocale.GetText("reg_error_creating_account").Replace('\n', ' ')));
        }
        finally { EngineHost.WebUrl = world; }
        Host.Click("uiButtonMessageOK");
        // The error goes back to step 1 and offers the close button. Going through steps 2 to 4
        // again without retyping works, so the entered values were kept.
        Assert.Contains("SubHeaderProgress: 1/4", Host.Show());
        Assert.Contains("[uiButtonClosePanelRegister]", Host.Show());
        foreach (int step in new[] { 2, 3, 4 }) Next(null, step);
        Host.Click("uiButtonRegNext");
        Play.Until(() => Host.Show().Contains("[uiButtonRegComplete]"));

        Host.Click("uiButtonRegComplete");
        Assert.Contains("uiFieldLogin", Host.Show());
        Play.SignIn("annalee2", "secret123");

        // The female toggle set at the start of registration gives gender 2 at sign-in.
        Assert.Equal(2, MyGeneralVarsContainer.myGender);
    }

    [Fact]
    public void RegistrationLocalChecksKeepTheStepAndBackStepsBack()
    {
        Play.Fresh();
        Host.Click("uiButtonCreateAccount");
        // With no gender chosen, the step stays at 1 and the set_gender message shows.
        Next(null, 1, null, "set_gender");
        Host.Toggle("uiToggleGenderMale");
        Next(null, 2);
        Next(null, 2, null, "reg_username_input");
        // A 5-letter and a 21-letter name both get reg_username_short, while the 8-letter tomsmith
        // passes.
        Next("uiFieldRegUsername", 2, "tomsm", "reg_username_short");
        Next("uiFieldRegUsername", 2, "tomsmithtomsmithtomsm", "reg_username_short");
        Next("uiFieldRegUsername", 3, "tomsmith");
        Next(null, 3, null, "reg_password_input");
        Host.Type("uiFieldRegPasswordRepeat", "secret1");
        // A 7-letter password is too short; a 9-letter one that differs from the repeat field gets
        // the mismatch message.
        Next("uiFieldRegPassword", 3, "secret1", "reg_password_short");
        Next("uiFieldRegPassword", 3, "secret123", "reg_password_match");
        Next("uiFieldRegPasswordRepeat", 4, "secret123");
        Next(null, 4, null, "reg_email_input");

        foreach (int step in new[] { 3, 2, 1 })
        {
            Host.Click("uiButtonRegBack");
            Assert.Contains("SubHeaderProgress: " + step + "/4", Host.Show());
        }
        Assert.Contains("[x] uiToggleGenderMale", Host.Show());
        // Step 1 shows no back button, and the gender choice made earlier is still set.
        Assert.DoesNotContain("uiButtonRegBack", Host.Show());
        Host.Wait(1); // the welcome panel's slide out, begun when the register panel opened, has ended
        Host.Click("uiButtonClosePanelRegister");
        Play.Until(() => !Host.Show().Contains("uiButtonRegNext"));
        Assert.Contains("[uiButtonCreateAccount]", Host.Show());
    }

    [Fact]
    public void RegistrationShowsEachServerCodeByGroup()
    {
        Play.Fresh();
        Play.Account("tomsmith", "secret123");
        Host.Click("uiButtonCreateAccount");
        Host.Toggle("uiToggleGenderMale");
        Next(null, 2);
        // Each name fails a different server check: a non-alphanumeric character, a leading digit,
        // an existing account, a forbidden word.
        foreach (var (text, key) in new[] { ("tom_smith", "reg_username_alphanumeric"), ("1tomsmith", "reg_username_letter"),
            ("tomsmith", "reg_username_exists"), ("superadmin", "reg_username_curse") })
            Next("uiFieldRegUsername", 2, text, key);
        Next("uiFieldRegUsername", 3, "annalee2");
        foreach (var (text, key) in new[] { ("secret 12", "reg_password_character"), ("annalee2x", "reg_password_loginlike") })
        {
            // The repeat field gets the same text, so the message comes from the server check and
            // not from a mismatch.
            Host.Type("uiFieldRegPasswordRepeat", text);
            Next("uiFieldRegPassword", 3, text, key);
        }
        Host.Type("uiFieldRegPassword", "secret12");
        Next("uiFieldRegPasswordRepeat", 4, "secret12");
        Next("uiFieldRegEmail", 4, "anna.example.org", "reg_email_format");
        // The server's own text for an e-mail already in use is matched, as no message key is
        // given.
        Next("uiFieldRegEmail", 4, "tomsmith@example.org", null, "An Account with this e-Mail address");
    }

    [Fact]
    public void RegistrationErrorReturnsToTheStepOfTheFieldThatFailed()
    {
        Play.Fresh();
        Host.Click("uiButtonCreateAccount");
        var login = GameObject.Find("SFSLogin").GetComponent<SFSLogin>();
        // The private method is invoked through reflection with four codes; the first code that is
        // not zero, taken in the order username, password, e-mail, picks the step and message. For
        // example, (3, 1, 1, 0) is shown as the username step even though two later codes are set.
        var check = typeof(SFSLogin).GetMethod("SanityCheckRegistration", BindingFlags.NonPublic | BindingFlags.Instance);

        foreach (var (codes, step, key, field) in new[]
        {
            (new object[] { 3, 1, 1, 0 }, 2, "reg_username_exists", "uiFieldRegUsername"),
            (new object[] { 0, 2, 1, 0 }, 3, "reg_password_character", "uiFieldRegPassword"),
            (new object[] { 0, 0, 1, 0 }, 4, "reg_email_format", "uiFieldRegEmail"),
            (new object[] { 0, 0, 0, 0 }, 1, "reg_error_creating_account", null),
        })
        {
            check.Invoke(login, codes);
            Assert.Contains("SubHeaderProgress: " + step + "/4", Host.Show());
            Assert.Contains(MyLocale.GetText(key).Replace('\n', ' '), Message());
            // Only an error tied to a field shows the back button; with all codes zero the panel
            // returns to step 1 without one.
            Assert.Equal(field != null, Host.Show().Contains("[uiButtonRegBack]"));
            if (field != null) Assert.Contains(field, Host.Show());
            Host.Click("uiButtonMessageOK");
        }
    }

    // Types the text into the field (if named), clicks Next and waits for the step; with a message key
    // (or text), waits for that message, closes it and checks that the step stayed.
    static void Next(string field, int step, string text = null, string key = null, string message = null)
    {
        if (field != null) Host.Type(field, text);
        Host.Click("uiButtonRegNext");
        // An explicit message wins over the key; with neither, Next only waits for the step.
        message ??= key == null ? null : MyLocale.GetText(key).Replace('\n', ' ');
        if (message == null) Play.Until(() => Host.Show().Contains("SubHeaderProgress: " + step + "/4"));
        else
        {
            Play.Until(() => Message().Contains(message));
            Assert.Contains("SubHeaderProgress: " + step + "/4", Host.Show());
            Host.Click("uiButtonMessageOK");
        }
    }

    /// <summary>
    /// The two leading spaces match the message line's indent in the dump; when no such line
    /// exists, the empty string keeps Contains calls from meeting a null.
    /// </summary>
    static string Message() => Host.Show().Split('\n').FirstOrDefault(line => line.StartsWith("  RegMessageText: ")) ?? "";
}
