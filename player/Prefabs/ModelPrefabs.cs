// Builds the blank 3D models the content's definitions name: "Models/<PascalName>" for each character of the set, "Stages/Models/<PascalName>" for each stage.
using Extensions.System;
using UnityEngine;

namespace Player.Prefabs
{
    public static class ModelPrefabs
    {
        public static void Register()
        {
            CharacterSet set = Resources.Load<CharacterSet>("CharacterSet");
            if (set != null)
                foreach (GameCharacter character in set.Characters)
                {
                    string name = character.Name.ToPascalCase();
                    Engine.RegisterPrefab("Models/" + name, () => Character(name));
                }
            StageSet stages = Resources.Load<StageSet>("StageSet");
            if (stages != null)
                foreach (GameStage stage in stages.Stages)
                {
                    string name = stage.Name.ToPascalCase();
                    Engine.RegisterPrefab("Stages/Models/" + name, () => B.Object(name));
                }
        }

        /// <summary>A character model: SelectionParameters for the menu preview and a skinned mesh with one material.</summary>
        public static GameObject Character(string name)
        {
            GameObject root = B.Object(name);
            B.Add<SelectionParameters>(root, ("position", new Vector3(0f, -1f, 0f)), ("rotation", new Vector3(0f, 180f, 0f)));
            B.Child<SkinnedMeshRenderer>(root, "Body").sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            return root;
        }
    }
}
