// Stand-in for Unity's UnityEngine.Animator (with AnimatorStateInfo, AnimatorClipInfo, AnimationClip): parameters and the played state are kept, nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private string stateName;

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) => parameters[name] = 1f;

        public void ResetTrigger(string name) => parameters.Remove(name);

        public void SetBool(string name, bool value) => parameters[name] = value ? 1f : 0f;

        public bool GetBool(string name) => parameters.TryGetValue(name, out float value) && value != 0f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => this.stateName = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = stateName };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
    }
}
