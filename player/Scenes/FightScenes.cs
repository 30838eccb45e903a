// Builds the fight scenes: "UFEPreloader" (the UFEPreloader, which spends energy and goes on to the fight) and
// "UFETrainingRoom", also build index 2 (the touch rig and the fighting engine, started with its configuration).
using ControlFreak2;
using Player.Prefabs;
using UnityEngine;

namespace Player.Scenes
{
    public static class FightScenes
    {
        public const string PreloaderName = "UFEPreloader";
        public const string FightName = "UFETrainingRoom";
        public const int FightBuildIndex = 2;

        public static void Register()
        {
            Engine.RegisterScene(PreloaderName, () => B.Add<UFEPreloader>(B.Object("UFEPreloader")));
            Engine.RegisterScene(FightBuildIndex, FightName, BuildFight);
        }

        public static void BuildFight()
        {
            BuildRig();
            UFE.Initialize(Config());
        }

        // The touch rig: the pad canvas (hidden by every popup) holds the special-move buttons 3 and 4.
        private static void BuildRig()
        {
            GameObject rig = B.Object("CF2-Rig");
            B.Add<InputRig>(rig);
            GameObject canvas = B.Object("CF2-Canvas", rig);
            foreach (string name in new[] { "Button-3", "Button-4" })
            {
                GameObject button = B.Object(name, canvas);
                B.Add<TouchControl>(button);
                GameObject adapter = B.Object("Adapter", button);
                B.Add<ControlFreakButtonAdapter>(adapter, ("buttonAnimator", B.Add<TouchButtonSpriteAnimator>(button)));
            }
        }

        /// <summary>
        /// The engine's configuration: two fighter slots and a stage slot that the main menu screen fills from
        /// FightManager, and the game's screens.
        /// </summary>
        public static GlobalInfo Config()
        {
            GlobalInfo config = ScriptableObject.CreateInstance<GlobalInfo>();
            config.name = "GlobalInfo";
            config.characters = new[] { Slot("Player1"), Slot("Player2") };
            config.stages = new[] { new StageOptions { stageName = "Stage" } };
            config.gameGUI.mainMenuScreen = FightScreens.Load<CustomMainMenuScreen>();
            config.gameGUI.characterSelectionScreen = FightScreens.Load<CustomCharacterSelectionScreen>();
            config.gameGUI.battleGUI = FightScreens.Load<CustomBattleGUI>();
            config.gameGUI.pauseScreen = FightScreens.Load<CustomPauseScreen>();
            config.gameGUI.versusModeAfterBattleScreen = FightScreens.Load<CustomAfterBattleScreen>();
            config.gameGUI.connectionLostScreen = FightScreens.Load<CustomConnectionLostScreen>();
            return config;
        }

        private static CharacterInfo Slot(string name)
        {
            CharacterInfo character = ScriptableObject.CreateInstance<CharacterInfo>();
            character.name = character.characterName = name;
            character.profilePictureSmall = new Texture2D(64, 64);
            character.profilePictureBig = character.profilePictureSmall;
            return character;
        }
    }
}
