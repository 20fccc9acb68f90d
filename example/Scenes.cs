// The host program's scenes: the engine's editor scenes and assets are not files here, so these
// builders make the objects the scripts look up, by the names they use, and blank placeholders
// for the art they load.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using WebServer;
using Object = UnityEngine.Object;

public static partial class Host
{
    /// <summary>
    /// Where a blank field goes: under the field before the colon, when the script has that field,
    /// if its name matches one of the patterns after it (* is any text). Else it goes under the
    /// script's object, or FriendsManager's under the messenger panel (its new-mail icon for the main button beside
    /// that button) unless the script's object holds one of that name.
    /// </summary>
    static readonly string[] Layout =
    {
        "uiPanelWelcome: uiButtonCreateAccount uiButtonSignIn HeaderWelcome TextWelcome*",
        "uiPanelRegister: HeaderRegister SubHeaderProgress uiTextRegist* uiPanelRegSub* uiPanelRegMessage uiButtonReg* uiButtonClosePanelRegister",
        "uiPanelRegSubGender: *Gender*",
        "uiPanelRegSubUsername: *Username*",
        "uiPanelRegSubPassword: *RegPassword* Reg*Password",
        "uiPanelRegSubEmail: *Email*",
        "uiPanelRegMessage: RegMessage* uiButtonMessageOK",
        "uiPanelLogIn: HeaderLogin SubHeader* TextRemember* uiToggleRemember* uiField* uiButtonLogin uiButtonClosePanelLogIn",
        "guiPanelMainButtons: guiButtonShop guiButtonIAP guiButtonMy*",
        "guiPanelRoomSelector: guiPanelRoom* guiButton*Room*",
        "uiIAP_subPanelButtons: uiIAP_*tier*",
        "uiIAP_subPanelMessage: uiIAP_*Message*",
        "guiPanelIAP: uiIAP_*",
        "guiPanelMessenger: guiButtonMessengerClose",
        "guiPanelAvatarCustomize: guiButtonCloseAvatarCustomize guiButtonBack guiTextCategoryLabel guiSkinTonePanel guiPanelAvatarButtonsContainer",
        "guiPanelShop: guiButtonCloseShop guiButtonBack guiTextCategoryLabel guiSkinTonePanel guiPanelShopConfirmPurchase guiPanelShopButtonsContainer",
        "guiSkinTonePanel: guiSkinToneButton*",
        "guiPanelShopConfirmPurchase: confPurchase* confDialogPanel",
        "confDialogPanel: confDialogMessage confDialogPleaseWaitText",
        "confDialogMessage: confDialogMessage*",
        "panelPriceTag: priceText priceIcon",
        "panelPriceTagTop: priceTextTop priceIconTop",
        "uiPanel_TopBar: gui*",
        "uiPanel_BottomBar: chatInputField uiButtonEmote uiButtonMessenger",
        "uiPanel_Messenger: uiButton_MessengerClose",
        "uiPanel_MessagePopup: uiPanel_MessagePopup_*",
        "uiPanel_AvatarButtons: uiPanel_AvatarButtons_* uiButton_RequestFriends",
        "uiPanel_Request: ui_Request* uiButton_Request*",
        "uiPanel_Smileys: uiButton_Smiley_*",
        "ui_Msg_View_Panel: ui_Msg_View_*",
        "ui_MsgNew_Input_Panel: ui_MsgNew_*",
        "guiPanelSCROLLER_Friends: guiPanelFriendsContainer",
        "guiPanelSCROLLER_Messages: guiPanelMessagesContainer",
        "myAvatarNameParentGO: myAvatarNameText3D",
    };

    /// <summary>Fields that the scripts set themselves before reading them, or never read.</summary>
    const string SetByScripts = " myAvatar gameCamera prefabMale_FBX prefabFemale_FBX inGameCamHandle ";

    /// <summary>The scene the last builder made.</summary>
    public static string Scene { get; private set; }

    static float sceneBuilt; // the game time of the frame that built it

    /// <summary>Registers the assets and the builders of SceneLogin, SceneCity and SceneLocation.</summary>
    public static void Register()
    {
        RegisterAssets();
        foreach (var (name, build) in new (string, Action)[] { ("SceneLogin", BuildLogin), ("SceneCity", BuildCity), ("SceneLocation", BuildLocation) })
            EngineHost.RegisterScene(name, () =>
            {
                (Scene, sceneBuilt, shownScene) = (name, Time.time, null);
                build();
            });
    }

    /// <summary>The sign-in screen: an object with SFSLogin.</summary>
    public static void BuildLogin() => Fill(new GameObject("SFSLogin").AddComponent<SFSLogin>());

    /// <summary>The city: its managers on one object, the map the camera looks at, and the avatar preview.</summary>
    public static void BuildCity()
    {
        var city = Managers("MngrCity", g =>
        {
            g.GetComponent<MyAvatarPanelClass>().uiButtonPrefab_MainCategory = ButtonPrefab<MyAvatarPanelButtonCategory>();
            g.GetComponent<ShopPanelClass>().uiButtonPrefab_MainCategory = ButtonPrefab<ShopPanelButtonCategory>();
        }, typeof(MngrCityVars), typeof(MngrCityUI), typeof(AvatarPartsGrabber), typeof(MyAvatarPanelClass), typeof(ShopPanelClass),
            typeof(FriendsManager), typeof(IAPManager), typeof(MngrCity));

        // The map lies in the x-y plane before the camera, which looks along z. CheckCameraOffset keeps each edge
        // of the view inside the boundary (layer 9, the area the view may show), measuring on the ground (layer 8),
        // which reaches well past it.
        city.GetComponent<MngrCityVars>().inGameCam.transform.position = new Vector3(0, 0, -10);
        Box(null, "Ground", 8, new Vector3(0, 0, 0), new Vector3(120, 80, 1));
        Box(null, "Boundary", 9, new Vector3(0, 0, 0), new Vector3(40, 24, 1));
        int i = 0;
        foreach (var venue in CityRooms().Keys)
            Box(null, venue, 10, new Vector3(-6 + 4 * (i % 4), 3 - 3 * (i++ / 4), -1), new Vector3(1.5f, 1.5f, 1));

        // The avatar preview shows in the avatar window, far from the map.
        var preview = Child(city.GetComponent<MyAvatarPanelClass>().guiPanelAvatarWindow.transform, "AvatarPreview");
        preview.transform.position = new Vector3(100, 0, 0);
        var apg = city.GetComponent<AvatarPartsGrabber>();
        var drag = preview.AddComponent<AvatarInPanelDragRotate>();
        (apg.avatarMaleRIG, apg.avatarFemaleRIG) = (drag.myModelRIG_Male, drag.myModelRIG_FeMale) = (Rig(true, preview.transform), Rig(false, preview.transform));
        Fill(drag);
        drag.avtrMenuCam.transform.localPosition = new Vector3(0, 1, -5);
        Box(preview.transform, "DragArea", 12, new Vector3(0, 1, -1), new Vector3(4, 4, 0.1f));
    }

    /// <summary>A room: the pub's grid builder, the camera rig, and the room's managers with their prefabs.</summary>
    public static void BuildLocation()
    {
        var room = new GameObject("ROOM");
        room.AddComponent<BuildLocalPub>().prHomePole = PolePrefab();

        // The camera looks down at 45 degrees on the middle of the room from its rig.
        var horizontal = new GameObject("GameCamRig_Horiz");
        horizontal.transform.position = new Vector3(22, 0, 21);
        var vertical = Child(horizontal.transform, "GameCamRig_Vert");
        vertical.transform.localEulerAngles = new Vector3(45, 0, 0);
        var camera = Child(vertical.transform, "CameraInGame");
        camera.transform.localPosition = new Vector3(0, 0, -20);
        camera.AddComponent<Camera>().orthographicSize = 20;
        var cameraGame = camera.AddComponent<CameraGame>();
        (cameraGame.GameCamRig, cameraGame.GameCamRig_Horiz, cameraGame.GameCamRig_Vert) = (camera.transform, horizontal.transform, vertical.transform);
        Fill(cameraGame);

        var main = Managers("MAIN_GAME", g =>
        {
            var location = g.GetComponent<MngrLocation>();
            location.ROOM_GO = room;
            location.prefabAvatar = EngineHost.Prefab("prefabAvatar", avatar =>
            {
                var apg = avatar.AddComponent<AvatarPartsGrabber>();
                (apg.avatarMaleRIG, apg.avatarFemaleRIG) = (Rig(true, avatar.transform), Rig(false, avatar.transform));
                avatar.AddComponent<NavMeshAgent>();
                Box(avatar.transform, null, 13, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
                Fill(avatar.AddComponent<AvatarMain>());
            });
            location.prefabTextBubble = g.GetComponent<TextBubbleManager>().prefabTextBubble = EngineHost.Prefab("prefabTextBubble", bubble =>
            {
                bubble.AddComponent<LineRenderer>();
                var text = bubble.AddComponent<TextBubble>();
                Fill(text);
                text.myMSG.gameObject.AddComponent<TextMesh>();
                foreach (var part in new[] { text.myMSG, text.bgPanel_L, text.bgPanel_M, text.bgPanel_R }) part.gameObject.AddComponent<MeshRenderer>();
            });
        }, typeof(MngrLocationUI), typeof(FriendsManager), typeof(TextBubbleManager), typeof(MngrLocation));
        main.GetComponent<MngrLocationUI>().chatInputField.gameObject.AddComponent<ChatInputFieldSelect>().MngrLocationClass = main.GetComponent<MngrLocation>();
    }

    /// <summary>The room builders' grid tile: HomePoleClass, a NavMeshObstacle, a box collider on layer 11 and a myName TextMesh.</summary>
    public static GameObject PolePrefab() => EngineHost.Prefab("prHomePole", g =>
    {
        g.AddComponent<HomePoleClass>();
        g.AddComponent<NavMeshObstacle>();
        Box(g.transform, null, 11, Vector3.zero, new Vector3(1, 0.1f, 1));
        Child(g.transform, "myName").AddComponent<TextMesh>();
    });

    /// <summary>
    /// A scene object with the scripts, in order: prepare sets their prefabs, FriendsManager gets its row
    /// prefabs, then each is filled, and its tab buttons get the layout group it reads.
    /// </summary>
    static GameObject Managers(string name, Action<GameObject> prepare, params Type[] types)
    {
        var g = new GameObject(name);
        var scripts = types.Select(t => (MonoBehaviour)g.AddComponent(t)).ToList();
        var friends = g.GetComponent<FriendsManager>();
        friends.uiPrefab_FriendPanel = EngineHost.Prefab("Msgr_FriendListPanel", row => Fill(row.AddComponent<Msgr_FriendListPanel>()));
        friends.uiPrefab_MessagePanel = EngineHost.Prefab("Msgr_MsgListPanel", row => Fill(row.AddComponent<Msgr_MsgListPanel>()));
        prepare(g);
        scripts.ForEach(Fill);
        foreach (var tab in new[] { friends.uiBtn_Friends, friends.uiBtn_MessagesInbox, friends.uiBtn_MessagesSent }) tab.gameObject.AddComponent<HorizontalLayoutGroup>();
        return g;
    }

    /// <summary>A button template with the part holder its panel reads (T) and the parts it holds.</summary>
    static GameObject ButtonPrefab<T>() where T : MonoBehaviour => EngineHost.Prefab(typeof(T).Name, g =>
    {
        g.AddComponent<Image>();
        g.AddComponent<Button>();
        Fill(g.AddComponent<T>());
    });

    /// <summary>
    /// Fills each empty inspector field of the script (public or [SerializeField], of an engine type) with a blank
    /// object named after the field, holding a component of the field's type (a Button also has an Image), and
    /// each empty list with an empty one. A RectTransform named after a panel and "Rect" is that panel's own.
    /// </summary>
    public static void Fill(MonoBehaviour script)
    {
        if (script is AvatarPartsGrabber) return; // it takes its parts from the rigs
        var fields = script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).ToDictionary(f => f.Name);
        foreach (var f in fields.Values) Blank(script, f, fields);
    }

    static GameObject Blank(MonoBehaviour script, FieldInfo f, Dictionary<string, FieldInfo> fields)
    {
        var type = f.FieldType;
        var value = f.GetValue(script);
        if (value is Object o && o) return o as GameObject ?? ((Component)o).gameObject;
        if (value == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(script, Activator.CreateInstance(type));
        if (type.Assembly != typeof(GameObject).Assembly || !(type == typeof(GameObject) || type.IsSubclassOf(typeof(Component)))
            || SetByScripts.Contains(" " + f.Name + " ")) return null;
        var holder = type == typeof(RectTransform) && f.Name.EndsWith("Rect") && fields.TryGetValue(f.Name[..^4], out var panel)
            ? Blank(script, panel, fields) : Child(Parent(script, f.Name, fields), f.Name);
        if (type == typeof(Button) && holder.GetComponent<Image>() == null) holder.AddComponent<Image>();
        var component = type == typeof(GameObject) ? null
            : (Object)typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(holder, null) ?? holder.AddComponent(type);
        f.SetValue(script, (object)component ?? holder);
        return holder;
    }

    /// <summary>A label (a name with "Text" in it) goes under its control; else Layout decides.</summary>
    static Transform Parent(MonoBehaviour script, string name, Dictionary<string, FieldInfo> fields)
    {
        static string Key(string n) => Regex.Replace(n, "^g?ui", "").ToLowerInvariant();
        string control = name.Contains("Text") ? name.Replace("Text", "") : name.EndsWith("text") ? name[..^4] : null;
        var owner = control == null ? null : fields.Values.FirstOrDefault(f => f.Name != name && Key(f.Name) == Key(control));
        foreach (var rule in Layout)
        {
            if (owner != null) break;
            var parts = rule.Split(':');
            if (parts[0] != name && fields.ContainsKey(parts[0]) && parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Any(p => Regex.IsMatch(name, "^" + Regex.Escape(p).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase))) owner = fields[parts[0]];
        }
        if (owner != null) return Blank(script, owner, fields).transform;
        bool main = name.EndsWith("OnMainFriendsButton"); // beside the city's friends button or the room's messenger button
        var messenger = script is FriendsManager && script.transform.Find(name) == null // a panel of the room's UI is shared
            ? GameObject.Find(main ? "guiPanelMainButtons" : "guiPanelMessenger") ?? GameObject.Find(main ? "uiPanel_BottomBar" : "uiPanel_Messenger") : null;
        return messenger != null ? messenger.transform : script.transform;
    }

    /// <summary>The child at that path of child names, made where missing.</summary>
    static GameObject Child(Transform parent, string path)
    {
        foreach (var name in path.Split('/'))
        {
            var next = parent.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(parent, false);
            }
            parent = next;
        }
        return parent.gameObject;
    }

    /// <summary>A box collider on that layer, on a new object (or on parent's own when name is null).</summary>
    static void Box(Transform parent, string name, int layer, Vector3 position, Vector3 size)
    {
        var g = name == null ? parent.gameObject : parent == null ? new GameObject(name) : Child(parent, name);
        g.layer = layer;
        if (name != null) g.transform.localPosition = position;
        var box = g.AddComponent<BoxCollider>();
        box.size = size;
        if (name == null) box.center = position;
    }

    /// <summary>An avatar rig holding every part that AvatarPartsGrabber.GrabAvatarParts finds, with an Animator.</summary>
    static GameObject Rig(bool male, Transform parent)
    {
        var rig = Child(parent, male ? "avatarMaleRIG" : "avatarFemaleRIG");
        rig.AddComponent<Animator>();
        string body = male ? "Avatar_MALE/" : "Avatar_FEMALE/", head = "MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/";
        var parts = new List<string> { body + "gBody/body" };
        foreach (var eye in "gEyes/eye_L gEyes/eye_R gHeads/teeth gHeads/headModel_1 gHeads/headModel_1_angry gHeads/headModel_1_laugh gHeads/headModel_1_sad gHeads/headModel_1_smile".Split(' '))
            parts.Add(head + eye);
        foreach (var side in "LR") foreach (var lid in new[] { "eye_Close_{0}", "eyeLashe_{0}", "eyeLashe_{0}Close" })
            parts.Add(head + "gEyes/eyeClose_" + side + "/" + string.Format(lid, side));
        foreach (var (group, name, men, women) in new[] { ("gHair/gShortHair", "shortHair", 4, 0), ("gHair/gLongHair", "longHair", 0, 3),
            ("gTorso/gTshirts", "tshirt", 2, 2), ("gTorso/gShirts", "shirt", 2, 0), ("gTorso/gSweatshirts", "sweatshirt", 2, 2),
            ("gTorso/gPullovers", "pullover", 3, 1), ("gLegs/gLegsLong", "legsLong", 2, 3), ("gLegs/gLegsShort", "legsShort", 3, 3) })
            for (int i = 1; i <= (male ? men : women); i++) parts.Add(body + group + "/" + name + "_" + i);
        for (int i = 1; i <= (male ? 1 : 4); i++) parts.AddRange(new[] { $"{body}gShoes/shoes_{i}/shoe_{i}_L", $"{body}gShoes/shoes_{i}/shoe_{i}_R" });
        foreach (var path in parts)
            if (path.StartsWith(head)) Child(rig.transform, path).AddComponent<MeshRenderer>();
            else Child(rig.transform, path).AddComponent<SkinnedMeshRenderer>();
        foreach (var side in "LR") foreach (var lid in new[] { "eye_Close_" + side, "eyeLashe_" + side + "Close" }) // the eyes start open
            Child(rig.transform, head + "gEyes/eyeClose_" + side + "/" + lid).SetActive(false);
        return rig;
    }

    /// <summary>Where each clothing part keeps its material and thumbnail, by main and sub category.</summary>
    static readonly Dictionary<(int, int), string> PartFolders = new Dictionary<(int, int), string>
    {
        [(2, 1)] = "HAIR/shortHair", [(2, 2)] = "HAIR/longHair", [(3, 1)] = "TORSO/Tshirts/tshirt", [(3, 2)] = "TORSO/Shirts/shirt",
        [(3, 3)] = "TORSO/Pullovers/pullover", [(3, 4)] = "TORSO/Sweatshirts/sweatshirt", [(4, 1)] = "LEGS/legsShort",
        [(4, 2)] = "LEGS/legsLong", [(5, 1)] = "SHOES/shoe",
    };

    /// <summary>
    /// Blank materials and thumbnails for the body skins and the items of the web stand-in's catalogue and default
    /// outfits, the interface's sprites, the furniture prefabs of FurniDefinitions and BuildRoom's grass tile.
    /// </summary>
    static void RegisterAssets()
    {
        const string A = "3DModels/AVATARS/";
        foreach (var name in "categoryHead categoryHair categoryTorso categoryLegs categoryShoes categoryGadgets".Split(' '))
            EngineHost.RegisterAsset<Sprite>(A + "CategoryIcons/" + name);
        EngineHost.RegisterAsset<Sprite>(A + "Textures/noItem_ico");
        foreach (var name in ("UI_Sprites/gui_Tab_blue UI_Sprites/gui_Tab_green UI_Sprites/gui_dot_green UI_Sprites/gui_dot_red UI_Sprites/gui_BTN_Msgr_Msg_read " +
            "UI_Sprites/gui_BTN_Msgr_Msg_new UI_Sprites/gui_PriceCash_icon UI_Sprites/gui_PriceCoin_icon UI_Sprites/gui_PriceCashBig_icon " +
            "UI_Sprites/gui_PriceCoinBig_icon Textures/gui_PriceOwned_icon").Split(' ')) EngineHost.RegisterAsset<Sprite>("GUI/" + name);
        EngineHost.RegisterAsset<Material>(A + "Materials/mat_missing_indicator");
        foreach (var (gender, g) in new[] { (1, "MALE"), (2, "FEMALE") })
        {
            string s = g.ToLowerInvariant();
            for (int skin = 1; skin <= 4; skin++) EngineHost.RegisterAsset<Material>(A + g + "/BODY/" + s + "Body_1_mat_" + skin);
            foreach (var item in Clothes.Catalogue.Where(c => c.Gender == gender).Select(c => c.Item).Concat(Clothes.DefaultOutfit(gender)))
            {
                var n = item.Split('.').Select(int.Parse).ToArray();
                if (n[2] == 0) continue;
                if (n[0] == 1 && n[1] == 1)
                {
                    for (int skin = 1; skin <= 4; skin++) EngineHost.RegisterAsset<Material>(A + g + "/FACE/" + s + "Head_" + n[3] + "_mat_" + skin);
                    EngineHost.RegisterAsset<Sprite>(A + g + "/FACE/head_" + n[2] + "_ico_" + n[3]);
                }
                else if (n[0] == 1)
                {
                    EngineHost.RegisterAsset<Material>(A + "Materials/eye_color_" + n[3]);
                    EngineHost.RegisterAsset<Sprite>(A + "Textures/eye_ico_" + n[3]);
                }
                else if (PartFolders.TryGetValue((n[0], n[1]), out var folder))
                {
                    EngineHost.RegisterAsset<Material>(A + g + "/" + folder + "_" + n[2] + "_mat_" + n[3]);
                    EngineHost.RegisterAsset<Sprite>(A + g + "/" + folder + "_" + n[2] + "_ico_" + n[3]);
                }
            }
        }

        // HomePoleClass loads "3DModels/FURNI/<folder>/pref_<key>"; the folders are those of its fileNamesList.
        var furniFolders = new Dictionary<string, string> { ["access"] = "Accessories", ["table"] = "Tables", ["tableSmall"] = "TablesSmall", ["chair"] = "Chairs", ["decor"] = "Decors" };
        FurniDefinitions.CreateFurniDefinitions();
        foreach (var key in FurniDefinitions.myFurniDefinitions.Keys)
            EngineHost.RegisterAsset("3DModels/FURNI/" + furniFolders[key[..key.LastIndexOf('_')]] + "/pref_" + key,
                EngineHost.Prefab("pref_" + key, g => g.AddComponent<FurniPrefab>().myRenderer = g.AddComponent<MeshRenderer>()));
        EngineHost.RegisterAsset("Prefabs/Furni/FloorsWalls/prGrassTile1", EngineHost.Prefab("prGrassTile1", g =>
        {
            g.AddComponent<MeshRenderer>();
            Child(g.transform, "myName").AddComponent<TextMesh>();
        }));
    }

    /// <summary>The venues as MngrCity.Awake lists them: map collider name → room base name and display name.</summary>
    public static Dictionary<string, CityRoomNames> CityRooms()
    {
        var city = EngineHost.Prefab("MngrCity", g => g.AddComponent<MngrCity>()).GetComponent<MngrCity>();
        typeof(MngrCity).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(city, null);
        return city.cityRooms;
    }
}
