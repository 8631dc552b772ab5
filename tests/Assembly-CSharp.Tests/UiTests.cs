using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The e-mail sign-up screen (EmailSignUpScript, the demo's) driven through its input fields and its
// Complete button, as a user does: the field asked to take focus takes it at the frame's
// LateUpdate and keeps the typing, Tab (focusOnNextInputField) reads isFocused to move on, and
// selecting one field takes the focus from the other through the EventSystem.
public class UiTests
{
    [Fact]
    public void TabMovesTheFocusToTheNextFieldAndBackToTheFirst()
    {
        try
        {
            EmailSignUpScript screen = NewScreen();
            TMP_InputField name = screen.nameInputField, email = screen.emailInputField;
            screen.show();
            name.ActivateInputField();
            Host.Frame();
            Assert.True(name.isFocused);

            screen.focusOnNextInputField();
            Host.Frame();
            Assert.False(name.isFocused);
            Assert.True(email.isFocused);

            screen.focusOnNextInputField();
            Host.Frame();
            Assert.True(name.isFocused);
            Assert.False(email.isFocused);
            Assert.Equal(name.gameObject, EventSystem.current.currentSelectedGameObject);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Host.Reset();
        }
    }

    [Fact]
    public void CompleteSavesTheTypedNameAndEmailAndClearsTheFields()
    {
        string root = Path.Combine(Path.GetTempPath(), "ui-signup-" + Guid.NewGuid().ToString("N"));
        string home = Environment.GetEnvironmentVariable("HOME");
        string gameName = Util.getGameName();
        try
        {
            // The sign-up file goes under the documents folder.
            Directory.CreateDirectory(Path.Combine(root, "Documents"));
            Environment.SetEnvironmentVariable("HOME", root);
            Util.changeGameName("Sign Up Test");
            EmailList.namesAndEmails.Clear();

            EmailSignUpScript screen = NewScreen();
            TMP_InputField name = screen.nameInputField, email = screen.emailInputField;
            Button complete = new GameObject("Complete", typeof(Image), typeof(Button)).GetComponent<Button>();
            complete.onClick.AddListener(screen.clickedComplete);
            screen.show();
            name.ActivateInputField();
            Host.Frame();
            Type("Ann");
            screen.focusOnNextInputField();
            Host.Frame();
            Type("ann@example");

            // no '.' in the e-mail: refused, nothing saved, the typing is kept
            complete.onClick.Invoke();
            Assert.Equal("Ann", name.text);
            Assert.Equal("ann@example", email.text);
            Assert.Empty(Directory.GetFiles(root, "*Emails *.txt", SearchOption.AllDirectories));

            Type(".com");
            complete.onClick.Invoke();
            Host.Frame();
            string[] saved = Directory.GetFiles(root, "*Emails *.txt", SearchOption.AllDirectories);
            Assert.Single(saved);
            Assert.Equal("Ann,ann@example.com", File.ReadAllLines(saved[0])[2]);
            Assert.Equal("", name.text);
            Assert.Equal("", email.text);
            Assert.True(name.isFocused);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Host.Reset();
            EmailList.namesAndEmails.Clear();
            Util.changeGameName(gameName);
            Environment.SetEnvironmentVariable("HOME", home);
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }
    }

    // The screen as its scene sets it up: a canvas group, the two fields, an event system.
    static EmailSignUpScript NewScreen()
    {
        Host.Reset();
        Host.LogToConsole = false;
        new GameObject("EventSystem", typeof(EventSystem));
        EmailSignUpScript screen = new GameObject("Email Sign Up", typeof(CanvasGroup), typeof(EmailSignUpScript)).GetComponent<EmailSignUpScript>();
        screen.cg = screen.GetComponent<CanvasGroup>();
        screen.nameInputField = new GameObject("Name", typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        screen.emailInputField = new GameObject("Email", typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        return screen;
    }

    // Keys typed in one frame, taken by the focused field.
    static void Type(string text)
    {
        Host.QueueText(text);
        Host.Frame();
    }
}
