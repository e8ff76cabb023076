// Stand-in for NodeCanvas's NodeCanvas.Framework.Task: the base of actions and conditions. A task gets its agent (the
// BehaviourTreeOwner) and blackboard from the owner when the tree starts. Project additions kept from the game's copy of
// NodeCanvas: `deltaTime`, the time between the owner's last two ticks, and `WaitForTick()`, a coroutine instruction
// that waits until the owner's next Tick.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework.Internal;

namespace NodeCanvas.Framework
{
	public abstract class Task
	{
		private BehaviourTreeOwner m_owner;
		private ITaskSystem m_ownerSystem;
		private IBlackboard m_blackboard;
		private bool mb_validated;

		protected Task()
		{
			// As the serializer does for a task loaded from a graph, leave no BBParameter field null.
			foreach (FieldInfo field in BBParameterFields(GetType()))
			{
				if (field.GetValue(this) == null)
				{
					field.SetValue(this, Activator.CreateInstance(field.FieldType));
				}
			}
		}

		public ITaskSystem ownerSystem
		{
			get { return m_ownerSystem; }
		}

		public Component agent
		{
			get { return m_owner; }
		}

		public IBlackboard blackboard
		{
			get { return m_blackboard; }
		}

		public string name
		{
			// Only the class name here. NodeCanvas shows a Name attribute's text, or else the
			// class name split into words.
			get { return GetType().Name; }
		}

		protected virtual string info
		{
			get { return name; }
		}

		public override string ToString()
		{
			return info;
		}

		// Called when the tree holding the task starts the first time, as the graph does when it is loaded.
		public virtual void OnValidate(ITaskSystem ownerSystem)
		{
		}

		// The time between the owner's last two ticks (the frame's delta time on its first tick).
		protected float deltaTime
		{
			get { return m_owner != null ? m_owner.tickDeltaTime : Time.deltaTime; }
		}

		// Yielded from a coroutine, waits until the owner's next Tick.
		protected CustomYieldInstruction WaitForTick()
		{
			return new WaitForOwnerTick(m_owner);
		}

		// Coroutines run on the owner, so they survive the task ending but not the agent's object going away.
		protected Coroutine StartCoroutine(IEnumerator _routine)
		{
			return m_owner.StartCoroutine(_routine);
		}

		protected void StopCoroutine(Coroutine _routine)
		{
			m_owner.StopCoroutine(_routine);
		}

		internal void Bind(BehaviourTreeOwner _owner, ITaskSystem _ownerSystem, IBlackboard _blackboard)
		{
			m_owner = _owner;
			m_ownerSystem = _ownerSystem;
			m_blackboard = _blackboard;
			foreach (FieldInfo field in BBParameterFields(GetType()))
			{
				BBParameter parameter = (BBParameter)field.GetValue(this);
				if (parameter != null)
				{
					parameter.m_blackboard = _blackboard;
				}
			}
			if (!mb_validated)
			{
				mb_validated = true;
				OnValidate(_ownerSystem);
			}
		}

		// A copy for another owner: same settings, own BBParameters.
		internal Task Clone()
		{
			Task copy = (Task)MemberwiseClone();
			copy.m_owner = null;
			copy.m_ownerSystem = null;
			copy.m_blackboard = null;
			foreach (FieldInfo field in BBParameterFields(GetType()))
			{
				BBParameter parameter = (BBParameter)field.GetValue(this);
				if (parameter != null)
				{
					field.SetValue(copy, parameter.Clone());
				}
			}
			return copy;
		}

		private static System.Collections.Generic.IEnumerable<FieldInfo> BBParameterFields(Type _type)
		{
			for (Type type = _type; type != null && type != typeof(Task); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(BBParameter).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
					{
						yield return field;
					}
				}
			}
		}
	}
}
