/*
 * Builds the main menu scene in code: an event system and promo service, then one canvas that
 * holds the menu's buttons, all bound to a single MainMenuController, and every window the menu
 * opens, each made by its own helper. Each helper gets the window's root and its inner "window"
 * panel from SceneKit.Window; the window component sits on the root and the buttons go in the
 * panel. Each component exists before the buttons whose clicks call its methods. Font wrappers are
 * added last, so texts from every window, inactive ones included, get one. Fonts builds the font
 * database on its own.
 */
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GartaLin.Host.Scenes
{
	// "mainmenu": MainMenuController with its buttons, the profile display, the difficulty and more-games buttons,
	// and every window the menu opens. Windows hide themselves in Awake; their buttons are wired as in the editor.
	public static class MainMenuScene
	{
		public static void Build()
		{
			// Without an EventSystem, clicks never reach the buttons or the profile slots.
			new GameObject("EventSystem").AddComponent<EventSystem>();

			// The cross-promotion service (a stand-in serving stubs/Promo/games.txt) that MoreGamesButton and UIMoreGamesWindow ask.
			new GameObject("PromoService").AddComponent<PromoService>();

			var canvas = SceneKit.Canvas();

			var menu = SceneKit.Child(canvas, "menu");
			// The controller is added before the buttons because its methods are their click
			// handlers.
			var controller = menu.AddComponent<MainMenuController>();
			SceneKit.Button(menu, "play", controller.LoadLevel, "ui.mainmenu.play");
			SceneKit.Button(menu, "options", controller.Options, "ui.mainmenu.options");
			SceneKit.Button(menu, "credits", controller.Credits, "ui.mainmenu.credits");
			SceneKit.Button(menu, "wallpapers", controller.Wallpapers, "ui.mainmenu.wallpapers");
			SceneKit.Button(menu, "exit", controller.Exit, "ui.mainmenu.exit");

			// The difficulty button gets one sprite for each of the three levels, as well as its
			// ChangeDifficulty click.
			var difficulty = SceneKit.Button(menu, "difficulty", controller.ChangeDifficulty).gameObject.AddComponent<DifficultyButton>();
			difficulty.easy = SceneKit.Sprite("easy");
			difficulty.normal = SceneKit.Sprite("normal");
			difficulty.hard = SceneKit.Sprite("hard");

			// MoreGamesButton wires its own click in Start.
			var moreGames = SceneKit.Button(menu, "more-games", null, "ui.mainmenu.moregames").gameObject;
			// The CanvasGroup is added on the same object as the button and handed to
			// MoreGamesButton.
			moreGames.AddComponent<MoreGamesButton>().group = moreGames.AddComponent<CanvasGroup>();

			// UIProfileDisplay is internal to the game: bound and wired by name, as the scene file does.
			var profile = SceneKit.Button(menu, "profile", null).gameObject;
			SceneKit.AddByName(profile, "GartaLin.Components.UIProfileDisplay");
			// UIProfileDisplay's type is only known by name, so the click reaches its
			// SelectProfile method through SendMessage, which finds it by name at run time.
			profile.GetComponent<Button>().onClick.AddListener(() => profile.SendMessage("SelectProfile"));
			SceneKit.Child<Text>(profile, "Text");

			// The windows all share one canvas, so the final font pass covers all of them.
			BuildProfileCreate(canvas);
			BuildProfileSelect(canvas);
			BuildModeSelect(canvas);
			BuildOptions(canvas);
			BuildWallpapers(canvas);
			BuildMoreGames(canvas);
			BuildPrompt(canvas);
			BuildMessage(canvas);
			// Every text takes the current language's font (FontWrapper, from the FontDatabaseSettings asset).
			foreach (var text in canvas.GetComponentsInChildren<Text>(true))
				text.gameObject.AddComponent<FontWrapper>();
		}

		// The FontDatabaseSettings asset: a font for English, a default for the rest.
		public static FontDatabase Fonts()
		{
			// The database is made in memory and handed back to the caller.
			var fonts = ScriptableObject.CreateInstance<FontDatabase>();
			fonts.defaultFont = new Font("default");
			fonts.Fonts.Add(new FontTranslationPair { Translation = "en", Font = new Font("latin") });
			return fonts;
		}

		static void BuildProfileCreate(GameObject canvas)
		{
			var root = SceneKit.Window(canvas, "profile-create-window", "ui.profilecreate.header", out var window);
			SceneKit.Child<InputField>(window, "name-input");
			// The window component goes on the root, and Create and Cancel are bound to it once it
			// exists.
			var created = root.AddComponent<UIProfileCreateWindow>();
			SceneKit.Button(window, "create-button", created.Create, "ui.profilecreate.create");
			SceneKit.Button(window, "create-cancel", created.Cancel, "ui.common.cancel");
		}

		static void BuildProfileSelect(GameObject canvas)
		{
			var root = SceneKit.Window(canvas, "profile-select-window", "ui.profileselect.header", out var window);
			// Four slots (OnCreate allows four profiles), laid apart from the buttons: a click on a slot is a raycast.
			var list = SceneKit.Child(window, "list");
			list.transform.localPosition = new Vector3(0, 400, 0);
			for (int i = 0; i < 4; i++)
			{
				var slot = SceneKit.Child<Image>(list, "slot" + i);
				slot.rectTransform.sizeDelta = new Vector2(300, 40);
				// Slot i sits 50 units below the one before: 0, -50, -100 and -150. At 40 units
				// high, that leaves 10 between slots.
				slot.rectTransform.anchoredPosition = new Vector2(0, -50 * i);
				// The slot's label does not catch raycasts, so a click on it lands on the slot's
				// Image.
				SceneKit.Child<Text>(slot.gameObject, "Text").raycastTarget = false;
			}
			var select = root.AddComponent<UIProfileSelectWindow>();
			select.listTransform = list.transform;
			// Each button is kept in a field of the window component as well as wired to its
			// handler.
			select.createProfileButton = SceneKit.Button(window, "new-profile", select.OnCreate, "ui.profileselect.new");
			select.removeProfileButton = SceneKit.Button(window, "remove-profile", select.OnRemove, "ui.profileselect.remove");
			select.selectProfileButton = SceneKit.Button(window, "select-profile", select.OnSelect, "ui.profileselect.select");
			SceneKit.Button(window, "select-cancel", select.Cancel, "ui.common.cancel");
		}

		static void BuildModeSelect(GameObject canvas)
		{
			// The generic Window returns the component itself, which the buttons then use at once.
			var mode = SceneKit.Window<UIModeSelectWindow>(canvas, "mode-select-window", "ui.modeselect.header", out var window);
			SceneKit.Button(window, "relax", mode.SelectRelax, "ui.modeselect.relax");
			SceneKit.Button(window, "normal", mode.SelectNormal, "ui.modeselect.normal");
			SceneKit.Button(window, "hard", mode.SelectHard, "ui.modeselect.hard");
		}

		internal static void BuildOptions(GameObject canvas)
		{
			var options = SceneKit.Window<UIOptionsWindow>(canvas, "options-window", "ui.options.header", out var window);
			// Both volume sliders go through Slider, which sets their range and label.
			options.musicSlider = Slider(window, "music", "ui.options.music");
			options.sfxSlider = Slider(window, "sfx", "ui.options.sfx");
			options.soundToggle = SceneKit.Toggle(window, "sound-on", "ui.options.sound");
			options.fullscreenToggle = SceneKit.Toggle(window, "fullscreen", "ui.options.fullscreen");
			options.tutorialToggle = SceneKit.Toggle(window, "tutorial", "ui.options.tutorial");
			options.systemCursorToggle = SceneKit.Toggle(window, "system-cursor", "ui.options.systemcursor");
			SceneKit.Button(window, "apply", options.Apply, "ui.options.apply");
			SceneKit.Button(window, "discard", options.Discard, "ui.common.cancel");
		}

		// Volumes are 0..100 (OptionsManager divides by 100).
		static SoundSlider Slider(GameObject window, string name, string key)
		{
			var slider = SceneKit.Child<SoundSlider>(window, name);
			slider.minValue = 0;
			slider.maxValue = 100;
			SceneKit.Label(slider.gameObject, "Label", key);
			return slider;
		}

		static void BuildWallpapers(GameObject canvas)
		{
			var wallpapers = SceneKit.Window<UIWallpapersWindow>(canvas, "wallpapers-window", "ui.wallpapers.header", out var window);
			for (int i = 1; i <= 3; i++)
			{
				// The loop variable is copied so that each lambda keeps its own index, 1, 2 or 3.
				// A for loop's variable is shared, so without the copy every button would pass 4
				// after the loop ends.
				int idx = i;
				SceneKit.Button(window, "wallpaper" + i, () => wallpapers.SetWallpaper(idx));
			}
			SceneKit.Button(window, "wallpapers-close", wallpapers.Hide, "ui.common.close");
		}

		static void BuildMoreGames(GameObject canvas)
		{
			var moreGames = SceneKit.Window<UIMoreGamesWindow>(canvas, "more-games-window", "ui.moregames.header", out var window);
			// The three link buttons, game1 to game3, get no click of their own here; a
			// UIGameLinkButton is added to each.
			moreGames.buttons = new UIGameLinkButton[3];
			for (int i = 0; i < moreGames.buttons.Length; i++)
				moreGames.buttons[i] = SceneKit.Button(window, "game" + (i + 1), null).gameObject.AddComponent<UIGameLinkButton>();
			SceneKit.Button(window, "more-games-close", moreGames.Hide, "ui.common.close");
		}

		internal static void BuildPrompt(GameObject canvas)
		{
			// A null header key, then ListText adds the body text the prompt shows.
			var root = SceneKit.Window(canvas, "prompt-window", null, out var window);
			SceneKit.ListText(window);
			var prompt = root.AddComponent<UIPromptWindow>();
			// The prompt's two answers use the common yes and no keys.
			SceneKit.Button(window, "prompt-ok", prompt.Ok, "ui.common.yes");
			SceneKit.Button(window, "prompt-cancel", prompt.Cancel, "ui.common.no");
		}

		static void BuildMessage(GameObject canvas)
		{
			var root = SceneKit.Window(canvas, "message-window", null, out var window);
			SceneKit.ListText(window);
			// The message window takes only an OK button, bound to the component once it is added.
			var message = root.AddComponent<UIMessageWindow>();
			SceneKit.Button(window, "message-ok", message.Ok, "ui.common.ok");
		}
	}
}
