// Stand-in for UnityEngine's Animator (the engine is a host: not rebuilt). Records triggers and keeps
// named layers with weights; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public List<string> m_triggers = new();
        public List<string> m_layerNames = new() { "Base Layer" };
        // Layer index -> weight; the base layer weighs 1 and other layers 0 until set, as in Unity.
        public Dictionary<int, float> m_layerWeights = new();

        public void SetTrigger(string name) => m_triggers.Add(name);

        public int GetLayerIndex(string layerName) => m_layerNames.IndexOf(layerName);

        public void SetLayerWeight(int layerIndex, float weight) => m_layerWeights[layerIndex] = weight;

        public float GetLayerWeight(int layerIndex) =>
            m_layerWeights.TryGetValue(layerIndex, out float weight) ? weight : layerIndex == 0 ? 1f : 0f;
    }
}
