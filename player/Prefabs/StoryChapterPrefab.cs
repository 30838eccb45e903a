// Builds the story chapter prefabs "StoryChapters/Chapter<id>" (ids 1 to 6): a map of combat and reward nodes, from the data below.
using System.Collections.Generic;
using UnityEngine;

namespace Player.Prefabs
{
    public static class StoryChapterPrefab
    {
        public static string Path(int identifier) => "StoryChapters/Chapter" + identifier;

        // Per chapter: the foes of its four combats (the last one final), their level, and the stage.
        // Nodes, ids <chapter>01..05: combat 1 -> combat 2 -> combat 4 -> combat 5 (final), and reward 3 after combat 2
        // (a reward node opens once a node before it is cleared; it is never traversed itself, so no combat follows it).
        private static readonly (int[] foes, int level, int stage)[] chapters =
        {
            (new[] { 2, 3, 4, 5 }, 1, 0),
            (new[] { 6, 7, 8, 9 }, 1, 1),
            (new[] { 10, 11, 12, 13 }, 2, 2),
            (new[] { 14, 15, 16, 18 }, 3, 0),
            (new[] { 0, 1, 17, 19 }, 4, 1),
            (new[] { 20, 21, 22, 23 }, 5, 2),
        };

        public static void Register()
        {
            for (int i = 0; i < chapters.Length; i++)
            {
                int identifier = i + 1;
                Engine.RegisterPrefab(Path(identifier), () => Build(identifier));
            }
        }

        public static GameObject Build(int identifier)
        {
            var (foes, level, stage) = chapters[identifier - 1];
            GameObject root = B.Object("Chapter" + identifier);
            int baseId = identifier * 100;
            List<StoryNode> nodes = new List<StoryNode>();
            StoryNode previous = null;
            for (int n = 0; n < 5; n++)
            {
                int id = baseId + n + 1;
                List<StoryNode> previousNodes = previous == null ? new List<StoryNode>() : new List<StoryNode> { previous };
                StoryNode node;
                if (n == 2)
                    node = B.Child<StoryRewardNode>(root, "Node" + id, ("identifier", id), ("previousNodes", previousNodes),
                        ("rewardSet", Reward(identifier, 100, 1, 1)));
                else
                {
                    int combat = n < 2 ? n : n - 1;
                    node = B.Child<StoryCombatNode>(root, "Node" + id, ("identifier", id), ("previousNodes", previousNodes),
                        ("enemyIdentifier", foes[combat]), ("enemyLevel", level), ("isFinal", n == 4));
                }
                node.transform.localPosition = new Vector3(n * 200f, n % 2 * 100f, 0f);
                nodes.Add(node);
                if (n != 2) previous = node;
            }
            B.Add<StoryChapter>(root, ("identifier", identifier), ("stageIdentifier", stage), ("storyNodes", nodes),
                ("perCombatExperience", 100 * identifier), ("perCombatReward", Reward(0, 50, 0, 0)),
                ("partialFinalReward", Reward(2, 200 * identifier, 1, 1)),
                ("fullFinalReward", Reward(5, 500 * identifier, 2, 2)));
            return root;
        }

        private static RewardSet Reward(int energy, int gems, int plutonium, int life) =>
            B.Set(new RewardSet(), ("energyCount", energy), ("gemCount", gems),
                ("plutoniumCapsuleCount", plutonium), ("lifeCapsuleCount", life), ("rewardHeroString", ""));
    }
}
