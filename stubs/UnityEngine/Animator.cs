// Stand-in for UnityEngine's Animator (the engine is a host: not rebuilt). Records triggers and parameters and keeps
// named layers with weights; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public List<string> m_triggers = new();
        public Dictionary<string, bool> m_bools = new();
        public Dictionary<string, float> m_floats = new();
        public List<string> m_layerNames = new() { "Base Layer" };
        // Layer index -> weight; the base layer weighs 1 and other layers 0 until set, as in Unity.
        public Dictionary<int, float> m_layerWeights = new();

        public void SetTrigger(string name) => m_triggers.Add(name);

        public void SetBool(string name, bool value) => m_bools[name] = value;

        public bool GetBool(string name) => m_bools.TryGetValue(name, out bool value) && value;

        public void SetFloat(string name, float value) => m_floats[name] = value;

        public float GetFloat(string name) => m_floats.TryGetValue(name, out float value) ? value : 0f;

        public int layerCount => m_layerNames.Count;

        public int GetLayerIndex(string layerName) => m_layerNames.IndexOf(layerName);

        public string GetLayerName(int layerIndex) => m_layerNames[layerIndex];

        public void SetLayerWeight(int layerIndex, float weight) => m_layerWeights[layerIndex] = weight;

        public float GetLayerWeight(int layerIndex) =>
            m_layerWeights.TryGetValue(layerIndex, out float weight) ? weight : layerIndex == 0 ? 1f : 0f;
    }
}
