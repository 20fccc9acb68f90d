/*
 * Holds the game's on-screen texts in two languages and returns the one for the current language.
 * SetupTranslations fills a shared static dictionary once. Each entry is keyed by a text ID and
 * holds an English and a Polish version. GetText looks up a key and picks a version by comparing
 * the static myLanguageGUI field with "pl" or "en". All state is static, so every caller shares
 * one table and one language setting. SetupTranslations has to run before GetText; until then the
 * table is empty and every lookup returns the marker "NaT!".
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps both language versions of one text side by side, so the language can switch at run time
/// without rebuilding the table.
/// </summary>
public class TranslationPair
{
	/// <summary>
	/// English text, returned by GetText when myLanguageGUI is "en".
	/// </summary>
	public string verEnglish;
	/// <summary>
	/// Polish text, returned by GetText when myLanguageGUI is "pl", which is the starting value.
	/// </summary>
	public string verPolish;
	
	/// <summary>
	/// Stores both strings exactly as given, with no check for null or empty text.
	/// </summary>
	public TranslationPair(string tmpEnglish, string tmpPolish)
	{
		verEnglish = tmpEnglish;
		verPolish = tmpPolish;
	}
}

/// <summary>
/// Static lookup table plus language switch; every member is static, so no instance is ever needed.
/// </summary>
public class MyLocale
{
	/// <summary>
	/// Chooses which half of each pair GetText returns. Only the exact lowercase values "pl" and
	/// "en" match, so "PL", "en-US" or any other value makes GetText return "NaT!" for every key.
	/// Polish shows until something assigns "en".
	/// </summary>
	public static string myLanguageGUI = "pl";
	/// <summary>
	/// Becomes true only after the last Add has succeeded, and nothing in this class resets it, so
	/// the table is filled at most once by SetupTranslations.
	/// </summary>
	private static bool isSetUp = false;
	/// <summary>
	/// Key is the text ID, value holds both languages. The field is public and mutable, so other
	/// code can add or replace entries, and GetText sees such changes on its next call.
	/// </summary>
	public static Dictionary<string, TranslationPair> MyLocaleDictionary = new Dictionary<string, TranslationPair>();

	/// <summary>
	/// Fills the table with one pass of Add calls. Dictionary.Add throws ArgumentException for a
	/// key that is already present, so every key below must be unique. If a throw happens partway,
	/// isSetUp stays false, and the next call clears the partial table and runs the Adds again.
	/// </summary>
	public static void SetupTranslations()
	{
		// Once the table is built, repeated calls do nothing, so callers may invoke this from
		// several places without duplicating entries.
		if(isSetUp == false)
		{
		// Empties the table first, dropping entries left by an earlier attempt that stopped before
		// isSetUp was set, or entries added by other code. The Add calls below then start from an
		// empty dictionary.
		MyLocaleDictionary.Clear();
// UI IAP
		MyLocaleDictionary.Add("IAPPanelHeader", new TranslationPair("Buy GleamVille Cash", "Zakup GleamVille Cash"));
		// Texts carry their own \n line breaks, and the English and Polish versions break at
		// different points, so each language's layout lives inside its own string; the two halves
		// need not match in length or line count.
		MyLocaleDictionary.Add("IAPPanelDisclaimer", new TranslationPair("Thank you for supporting our game :)", "Kupując GleamVille Cash wspierasz rozwój\nnaszej gry. Dziękujemy :)"));

		// GetText returns these price labels exactly as stored, so a tier's label changes only
		// with the language setting or an edit here.
		MyLocaleDictionary.Add("uiIAP_PriceText_tier1", new TranslationPair("X.X USD", "2.49 PLN"));
		MyLocaleDictionary.Add("uiIAP_PriceText_tier2", new TranslationPair("X.X USD", "6.19 PLN"));
		MyLocaleDictionary.Add("uiIAP_PriceText_tier3", new TranslationPair("X.X USD", "11.99 PLN"));
		MyLocaleDictionary.Add("uiIAP_PriceText_tier4", new TranslationPair("X.X USD", "24.99 PLN"));
		MyLocaleDictionary.Add("uiIAP_PriceText_tier5", new TranslationPair("X.X USD", "61.99 PLN"));

		MyLocaleDictionary.Add("uiIAP_Header_Complete", new TranslationPair("Transaction Complete", "Transakcja zakończona"));
		MyLocaleDictionary.Add("uiIAP_MessageComplete", new TranslationPair("GleamVille Cash was added to your account.\nEnjoy your shopping!\n\nThank you for your support :)", "GleamVille Cash zostało dodane\ndo Twojego konta.\n\nDziękujemy za wsparcie rozwoju\ngry GleamVille :)"));

		MyLocaleDictionary.Add("uiIAP_Header_Buying", new TranslationPair("Purchase in Progress", "Transakcja w toku"));
		MyLocaleDictionary.Add("uiIAP_MessageBuying", new TranslationPair("Follow payment system instructions...", "Postępuj zgodnie z instrukcjami systemu płatności..."));

		MyLocaleDictionary.Add("uiIAP_Header_Error", new TranslationPair("Transaction Failed", "Błąd transakcji"));
		MyLocaleDictionary.Add("uiIAP_MessageError", new TranslationPair("There was a problem with your purchase,\nor transaction was cancelled.\n\nIf you have problem with buying\nGleamVille Cash, please contact us at:\nsupport@helpdesk.example", "Zakup nie powiódł się, lub transakcja\nzostała przerwana.\n\nJeżeli masz problem z zakupem\nGleamVille Cash, prosimy napisz do nas\nna adres e-Mail:\nsupport@helpdesk.example"));

// UI FRIENDS
		MyLocaleDictionary.Add("BtnMyAvatar", new TranslationPair("My Avatar", "Mój Avatar"));
		MyLocaleDictionary.Add("BtnMyHome", new TranslationPair("My Home", "Mój Dom"));
		MyLocaleDictionary.Add("BtnMyFriends", new TranslationPair("My Friends", "Przyjaciele"));

		MyLocaleDictionary.Add("MSGR_FriendRequestHeader", new TranslationPair("Friend Request", "Zaproszenie do Przyjaciół"));
		// These values start with \n, so any text joined in front of them ends on its own line
		// above the sentence.
		MyLocaleDictionary.Add("MSGR_FriendRequestInvite", new TranslationPair("\nwould like to be Friends with you.\nDo you accept the invitation?", "\nchce dodać cię do Przyjaciół.\nCzy akceptujesz zaproszenie?"));
		MyLocaleDictionary.Add("MSGR_FriendRequestAccept", new TranslationPair("\nhas accepted your invitation to be Friends.", "\njest już na twojej liście Przyjaciół."));
		MyLocaleDictionary.Add("MSGR_FriendRequestReject", new TranslationPair("\nhas rejected your invitation to be Friends.", "\nodrzuca twoje zaproszenie do Przyjaciół."));

		MyLocaleDictionary.Add("MSGR_TabsFriends", new TranslationPair("My Friends", "Przyjaciele"));
		MyLocaleDictionary.Add("MSGR_TabsInbox", new TranslationPair("Inbox", "Wiadomości"));
		MyLocaleDictionary.Add("MSGR_TabsSent", new TranslationPair("Sent", "Wysłane"));

		MyLocaleDictionary.Add("MSGR_MSGDeleteHeader", new TranslationPair("Delete Message", "Usuń wiadomość"));
		MyLocaleDictionary.Add("MSGR_MSGDeleteText", new TranslationPair("Are you sure you want to\ndelete this message?", "Czy na pewno chcesz\nusunąć tą wiadomość?"));

		MyLocaleDictionary.Add("MSGR_MSGViewHeader", new TranslationPair("Message", "Wiadomość"));
		MyLocaleDictionary.Add("MSGR_MSGViewBtnReply", new TranslationPair("REPLY", "ODPISZ"));
		MyLocaleDictionary.Add("MSGR_MSGViewBtnDelete", new TranslationPair("DELETE", "USUŃ"));

		MyLocaleDictionary.Add("MSGR_MSGNewHeader", new TranslationPair("New Message", "Nowa wiadomość"));
		MyLocaleDictionary.Add("MSGR_MSGNewTextSubject", new TranslationPair("Type subject...", "Wpisz temat..."));
		MyLocaleDictionary.Add("MSGR_MSGNewTextMessage", new TranslationPair("Type message...", "Wpisz wiadomość..."));
		MyLocaleDictionary.Add("MSGR_MSGNewBtnSend", new TranslationPair("SEND", "WYŚLIJ"));
		MyLocaleDictionary.Add("MSGR_MSGNewFillFormText", new TranslationPair("Please type in the Subject and Message before send...", "Wypełnij pola Temat i Wiadomość przed wysłaniem..."));
		// Both versions end with a space, so text appended after the prefix stays separated from
		// it.
		MyLocaleDictionary.Add("MSGR_MSGReplyPre", new TranslationPair("Re: ", "Odp: "));

		MyLocaleDictionary.Add("MSGR_MSGPanelFromText", new TranslationPair("From:", "Od:"));
		// The English value ends with a space and the Polish one does not, so text appended to
		// each is spaced differently.
		MyLocaleDictionary.Add("MSGR_MSGPanelToText", new TranslationPair("To: ", "Do:"));

		MyLocaleDictionary.Add("MSGR_FriendDeleteHeader", new TranslationPair("Delete Friend", "Usuń z listy przyjaciół"));
		MyLocaleDictionary.Add("MSGR_FriendDeleteText", new TranslationPair("Are you sure you want to\ndelete this friend?", "Czy na pewno chcesz\nusunąć tą osobę z listy?"));

// UI AVATAR CUSTOMIZATION
		MyLocaleDictionary.Add("AC_BtnNone", new TranslationPair("NONE", "WYŁĄCZ"));
		// AC_Back and BtnBack hold the same two strings but are separate keys, so either can
		// change without affecting the other.
		MyLocaleDictionary.Add("AC_Back", new TranslationPair("Back", "Wstecz"));
		MyLocaleDictionary.Add("AC_SelectCategory", new TranslationPair("Select Category", "Wybierz Kategorię"));

		MyLocaleDictionary.Add("AC_CategoryHead", new TranslationPair("HEAD", "GŁOWA"));
		MyLocaleDictionary.Add("AC_SubCategoryFaces", new TranslationPair("Faces", "Twarze"));
		MyLocaleDictionary.Add("AC_SubCategoryEyes", new TranslationPair("Eyes", "Oczy"));

		MyLocaleDictionary.Add("AC_CategoryHair", new TranslationPair("HAIR", "WŁOSY"));
		MyLocaleDictionary.Add("AC_SubCategoryShortHair", new TranslationPair("Short Hair", "Włosy krótkie"));
		MyLocaleDictionary.Add("AC_SubCategoryLongHair", new TranslationPair("Long Hair", "Włosy długie"));
		MyLocaleDictionary.Add("AC_SubCategoryHeadwear", new TranslationPair("Headwear", "Nakrycia głowy"));

		MyLocaleDictionary.Add("AC_CategoryTorso", new TranslationPair("TORSO", "TORS"));
		MyLocaleDictionary.Add("AC_SubCategoryTorsTshirts", new TranslationPair("T-Shirts", "T-Shirt'y"));
		MyLocaleDictionary.Add("AC_SubCategoryTorsShirts", new TranslationPair("Shirts", "Koszule"));
		MyLocaleDictionary.Add("AC_SubCategoryTorsPullovers", new TranslationPair("Pullovers", "Pulowery"));
		MyLocaleDictionary.Add("AC_SubCategoryTorsSweatshirts", new TranslationPair("Sweatshirts", "Bluzy"));
		MyLocaleDictionary.Add("AC_SubCategoryTorsJackets", new TranslationPair("Jackets", "Kurtki"));
		MyLocaleDictionary.Add("AC_SubCategoryTorsDresses", new TranslationPair("Dresses", "Sukienki"));

		MyLocaleDictionary.Add("AC_CategoryLegs", new TranslationPair("LEGS", "NOGI"));
		MyLocaleDictionary.Add("AC_SubCategoryLegsShort", new TranslationPair("Short", "Krótkie"));
		MyLocaleDictionary.Add("AC_SubCategoryLegsLong", new TranslationPair("Long", "Długie"));

		MyLocaleDictionary.Add("AC_CategoryShoes", new TranslationPair("SHOES", "BUTY"));

		MyLocaleDictionary.Add("AC_CategoryGadgets", new TranslationPair("GADGETS", "AKCESORIA"));

// UI WELCOME
		MyLocaleDictionary.Add("BtnSignIn", new TranslationPair("Sign In", "Zaloguj"));
		MyLocaleDictionary.Add("BtnCreateAccount", new TranslationPair("Create Account", "Załóż Konto"));
		MyLocaleDictionary.Add("BtnNext", new TranslationPair("Next", "Dalej"));
		MyLocaleDictionary.Add("BtnBack", new TranslationPair("Back", "Wstecz"));
		MyLocaleDictionary.Add("Username", new TranslationPair("Username", "Login"));
		MyLocaleDictionary.Add("Buy", new TranslationPair("BUY", "KUP"));
		MyLocaleDictionary.Add("UpdateApp_Header", new TranslationPair("Update Available", "Dostępna aktualizacja"));
		MyLocaleDictionary.Add("UpdateApp_Message", new TranslationPair("Some Avatars will not display properly\nbecause they wear items\nnot present in currently installed version.\n\nPlease update the game.", "Niektóre postaci nie wyświetlą się\npoprawnie, bo mają na sobie ubrania\nniedostępne w zainstalowanej wersji.\n\nProsimy o zaktualizowanie gry."));

		MyLocaleDictionary.Add("HeaderWelcome", new TranslationPair("Welcome to GleamVille!", "Witamy w GleamVille!"));
		MyLocaleDictionary.Add("TextWelcomeCreateAccount", new TranslationPair("If you are a new player,\nplease create new account here:", "Jeżeli jesteś nowym graczem,\nzałóż nowe konto tutaj:"));
		MyLocaleDictionary.Add("TextWelcomeSignIn", new TranslationPair("Or sign in if you are already\nGleamVille Player:", "Lub zaloguj się,\njeżeli masz już konto na GleamVille:"));
		// Both versions are identical, so switching language leaves this label unchanged.
		MyLocaleDictionary.Add("SubHeaderLogin", new TranslationPair("LOGIN", "LOGIN"));
		MyLocaleDictionary.Add("SubHeaderPassword", new TranslationPair("PASSWORD", "HASŁO"));
		MyLocaleDictionary.Add("TextRememberLogin", new TranslationPair("Remember my Login", "Zapamiętaj Login."));
		MyLocaleDictionary.Add("TextRememberPassword", new TranslationPair("Remember my Password", "Zapamiętaj Hasło."));
		
		MyLocaleDictionary.Add("FieldLoginText", new TranslationPair("Enter your Login...", "Podaj swój Login..."));
		MyLocaleDictionary.Add("FieldPasswordText", new TranslationPair("Enter your Password", "Podaj swoje Hasło..."));

// UI REGISTER
		MyLocaleDictionary.Add("HeaderRegister", new TranslationPair("Create New Account", "Rejestracja"));

		MyLocaleDictionary.Add("uiTextRegistering", new TranslationPair("Creating Account...", "Tworzenie konta..."));
		MyLocaleDictionary.Add("uiTextRegisterComplete", new TranslationPair("Your GleamVille Account is ready!\n\nPlase check your e-Mail for\naccount activation intructions.\n\nYou can now Sign In to the game...", "Twoje konto GleamVille jest gotowe!\n\nNa e-Mail otrzymasz KOD AKTYWACYJNY\ndo aktywacji konta.\n\nMożesz się teraz zalogować..."));

		MyLocaleDictionary.Add("RegSubHeaderGender", new TranslationPair("GENDER", "PŁEĆ"));
		MyLocaleDictionary.Add("RegDisclaimerGender", new TranslationPair("Please select your gender.", "Wybierz płeć postaci."));
		MyLocaleDictionary.Add("RegSubGenderMale", new TranslationPair("MALE", "MĘŻCZYZNA"));
		MyLocaleDictionary.Add("RegSubGenderFeMale", new TranslationPair("FEMALE", "KOBIETA"));

		MyLocaleDictionary.Add("RegSubHeaderUsername", new TranslationPair("USERNAME", "LOGIN"));
		// The limits stated here (6-20 characters, letters and digits only, leading letter) are
		// repeated in the reg_username_* error texts below. Changing a rule means editing every
		// matching string in both languages.
		MyLocaleDictionary.Add("RegDisclaimerUsername", new TranslationPair("Must be 6-20 characters long.\nOnly letters and numbers allowed.\nMust begin with a letter.\nMust not be vulgar or offensive!\n\nYou will use the Username to log-in to the game.\nThis will also be your Avatar Name.\n",
									"Długość Loginu: 6-20 znaków.\nMoże zawierać tylko litery i cyfry.\nMusi zaczynać się od litery.\nNie może być wulgarny ani obraźliwy!\n\nLogin służy do logowania w grze,\nbędzie również imieniem twojej postaci.\n"));
		MyLocaleDictionary.Add("uiFieldRegUsernameText", new TranslationPair("Choose your Username...", "Wybierz swój Login..."));

		MyLocaleDictionary.Add("RegSubHeaderPassword", new TranslationPair("PASSWORD", "HASŁO"));
		// The 8-36 length and the allowed characters #, !, ?, $ are repeated in reg_password_short
		// and reg_password_character, so these texts must be kept in step.
		MyLocaleDictionary.Add("RegDisclaimerPassword", new TranslationPair("Must be 8-36 characters long.\nLetters, numbers and (#, !, ?, $) allowed.\nMust be different from Username.\n\nYou will use the Password to log-in to the game.\n", "Długość Hasła: 8-36 znaków.\nMoże zawierać litery, cyfry i znaki (#, !, ?, $).\nMusi być inne od Loginu.\nHasło służy do logowania w grze."));
		MyLocaleDictionary.Add("uiFieldRegPasswordText", new TranslationPair("Choose your Password...", "Wybierz swoje Hasło..."));
		MyLocaleDictionary.Add("uiFieldRegPasswordRepeatText", new TranslationPair("Repeat the Password...", "Powtórz Hasło..."));

		MyLocaleDictionary.Add("RegSubHeaderEmail", new TranslationPair("E-MAIL", "E-MAIL"));
		MyLocaleDictionary.Add("RegDisclaimerEmail", new TranslationPair("Please provide your current e-Mail address.\nYou'll receive ACTIVATION CODE needed\nto complete the registration process.\n\nYou will also use this e-Mail in the future\nto manage your account.", "Podaj swój aktualny adres e-Mail,\nna który otrzymasz KOD AKTYWACYJNY\npotrzebny do zakończenia rejestracji.\n\nTen adres będzie również potrzebny w przyszłości do zarządzania twoim kontem."));
		MyLocaleDictionary.Add("uiFieldRegEmailText", new TranslationPair("Enter your e-Mail...", "Wpisz swój e-Mail..."));

// MESSAGES
		MyLocaleDictionary.Add("message_header_admin", new TranslationPair("Admin Message", "Wiadomość Administracyjna"));
		// Keys from here on are written in lowercase snake_case, unlike the mixed-case keys above.
		// GetText matches keys exactly and case-sensitively, so callers must spell each key as
		// written here.
		MyLocaleDictionary.Add("message_header_register_error", new TranslationPair("Error Creating Account", "Błąd przy tworzeniu Konta!"));

		MyLocaleDictionary.Add("reg_error_creating_account", new TranslationPair("Server returned error while creating account. Please try to register again...", "Serwer zwrócił błąd rejestracji.\nSpróbuj ponownie założyć konto..."));
		
		MyLocaleDictionary.Add("reg_email_format", new TranslationPair("Please provide a valid e-Mail address...", "Podaj prawidłowy adres e-Mail..."));
		MyLocaleDictionary.Add("reg_email_duplicate", new TranslationPair("An Account with this e-Mail address\nis already registered...", "Konto z tym adresem e-Mail już istnieje..."));

		MyLocaleDictionary.Add("set_gender", new TranslationPair("Please select your gender...", "Wybierz płeć postaci..."));
		
		MyLocaleDictionary.Add("reg_username_input", new TranslationPair("Please choose your Username...", "Wybierz swój Login..."));
		MyLocaleDictionary.Add("reg_username_short", new TranslationPair("The Username must be 6-20 characters long...", "Login musi mieć długość 6-20 znaków..."));
		MyLocaleDictionary.Add("reg_username_letter", new TranslationPair("The Username must begin with a letter...", "Login musi zaczynać się od litery..."));
		MyLocaleDictionary.Add("reg_username_alphanumeric", new TranslationPair("Only letters and numbers are allowed\nin the Username...", "Tylko litery i cyfry są dowzolone w Loginie..."));
		// Starts with a space, so it reads as the continuation of text joined in front of it.
		MyLocaleDictionary.Add("reg_username_exists", new TranslationPair(" is already taken,\nplease choose another one...", " jest już zajęty,\nprosimy wybierz inny Login..."));
		// Also starts with a space, to continue text joined in front of it.
		MyLocaleDictionary.Add("reg_username_curse", new TranslationPair(" contains possible vulgarity or restricted word,\nplease choose another one...", " zawiera niedowzolone lub wulgarne wyrazy,\nprosimy wybierz inny Login..."));

		MyLocaleDictionary.Add("reg_password_input", new TranslationPair("Please choose your Password,\nand type it in both input fields...", "Wybierz swoje Hasło,\ni wpisz je w obydwa pola..."));
		MyLocaleDictionary.Add("reg_password_short", new TranslationPair("The Password must be 8-36 characters long...", "Hasło musi mieć 8-36 znaków długości..."));
		MyLocaleDictionary.Add("reg_password_match", new TranslationPair("The Passwords in both input fields\nmust be the same.\n\nMake sure your Password is strong\nbut easy to remember...", "Hasło w obydwu polach musi być identyczne.\n\nUpewnij się, że Hasło jest mocne,\nale łatwe do zapamiętania..."));
		MyLocaleDictionary.Add("reg_password_character", new TranslationPair("Only Letters, numbers and #, !, ?, $ characters\nare allowed in th Password...", "Hasło może zawierać tylko litery,\ncyfry i znaki (#, !, ?, $)..."));
		MyLocaleDictionary.Add("reg_password_loginlike", new TranslationPair("The Passwords must be different from Username...", "Haśło musi być inne od Loginu..."));

		MyLocaleDictionary.Add("reg_email_input", new TranslationPair("Please provide your current valid,\ne-Mail address...", "Podaj swój aktualny, prawidłowy adres e-Mail..."));

		// Set last, after every Add has returned, so a table that threw partway is never marked as
		// built.
		isSetUp = true;
		}
	}

	/// <summary>
	/// Returns the text for a key in the current language. For example, with myLanguageGUI "en",
	/// GetText("BtnNext") gives "Next", and with "pl" it gives "Dalej". With "de", or for an
	/// unknown key such as "btnnext", it gives "NaT!". A null key makes ContainsKey throw
	/// ArgumentNullException.
	/// </summary>
	public static string GetText(string tmpKeyWord)
	{
		// Checking ContainsKey before using the indexer avoids the KeyNotFoundException that the
		// indexer throws for a missing key.
		if(MyLocaleDictionary.ContainsKey(tmpKeyWord))
		{
			// The language is tested only after the key is found, and an unsupported language
			// returns the same marker as a missing key, so callers cannot tell the two cases apart
			// from the result.
			if(myLanguageGUI == "pl")
			{
				return MyLocaleDictionary[tmpKeyWord].verPolish;
			}
			if(myLanguageGUI == "en")
			{
				return MyLocaleDictionary[tmpKeyWord].verEnglish;
			}
			// The key exists, but myLanguageGUI is neither "pl" nor "en".
			return "NaT!";
		}
		// The key is not in the table; this covers every key while SetupTranslations has not yet
		// run.
		return "NaT!";
	}
}
