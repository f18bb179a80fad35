// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour: plain state (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_NormalizedTime;

		public int shortNameHash { get { return m_Hash; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
	}

	/// <summary>
	/// Holds parameters and the state last played per layer; no state machine runs. The controller
	/// is taken to hold one behaviour of each StateMachineBehaviour type the code asks for.
	/// </summary>
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
		readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
		readonly List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();

		public float speed { get; set; } = 1f;

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (char ch in name ?? "")
			{
				crc ^= (byte)ch;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { bool v; m_Bools.TryGetValue(StringToHash(name), out v); return v; }
		public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
		public float GetFloat(string name) { float v; m_Floats.TryGetValue(StringToHash(name), out v); return v; }
		public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }
		public int GetInteger(string name) { int v; m_Ints.TryGetValue(StringToHash(name), out v); return v; }

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			var info = new AnimatorStateInfo();
			info.m_Hash = stateNameHash == -1 && m_States.ContainsKey(layer) ? m_States[layer].m_Hash : stateNameHash;
			info.m_NormalizedTime = normalizedTime;
			m_States[layer] = info;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info;
			m_States.TryGetValue(layerIndex, out info);
			return info;
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (StateMachineBehaviour b in m_Behaviours)
				if (b is T)
					return (T)b;
			// Where the list holds no behaviour of type T, this stub makes one and keeps it;
			// Unity's GetBehaviour returns null when the controller has none.
			T created = ScriptableObject.CreateInstance<T>();
			m_Behaviours.Add(created);
			return created;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			// This call leaves at least one T in the list, so the array is never empty; Unity
			// returns an empty array when the controller holds none.
			GetBehaviour<T>();
			var list = new List<T>();
			foreach (StateMachineBehaviour b in m_Behaviours)
				if (b is T)
					list.Add((T)b);
			return list.ToArray();
		}
	}

	/// <summary>The legacy Animation component: Play marks it playing (no clips are sampled).</summary>
	public sealed class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }

		public bool Play()
		{
			isPlaying = true;
			return true;
		}
	}
}
