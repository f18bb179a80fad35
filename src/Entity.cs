/*
 * A runtime object on the board (base of every EntityTypes class). Positions are in cell units;
 * an integer position is a cell centre. The EntityManager sets WorldView, UpdateOrder, MapHelper and
 * Instantiator when the entity is added, and calls Start once before its first Update.
 */
using System;
using System.Collections.Generic;
using Garvetra.Unity;
using UnityEngine;
using EntityTypes;

public abstract class Entity
{
	public event Action<Entity> OnDestroy;
	public event Action<Entity> OnStart;
	public event Action<Entity> OnOcculudedPointsChanged;
	public event Action<Entity, bool> OnAliveChanged;

	public IEntityWorldView WorldView;
	public IEntityUpdateOrder UpdateOrder;
	public MapHelper MapHelper;
	public IEntityInstantiator Instantiator;

	public GameObject ViewObject;

	public Vector2 PositionPrev;
	public Vector2 StartPosition;
	public Vector2? MoveVector;

	private Vector2 position;
	private bool alive = true;
	private bool destroyed = false;
	private List<EntityComponent> components = new List<EntityComponent>(4);
	private List<Action> deferred = new List<Action>();

	public bool IsStarted { get; private set; }

	public bool IsDestroyed { get { return destroyed; } }

	public Entity()
	{
	}

	public bool Alive
	{
		get { return alive; }
		protected set
		{
			if (alive == value)
				return;
			alive = value;
			if (OnAliveChanged != null)
				OnAliveChanged(this, alive);
		}
	}

	/// <summary>
	/// Setting it raises OnOcculudedPointsChanged when the set of covered cells changes.
	/// </summary>
	public Vector2 Position
	{
		get { return position; }
		set
		{
			Vector2 old = position;
			position = value;
			if (!sameCells(old, value) && OnOcculudedPointsChanged != null)
				OnOcculudedPointsChanged(this);
		}
	}

	/// <summary>
	/// Moves without a step: the previous position is the new one, so nothing counts as passed.
	/// </summary>
	public void SetPositionImmediate(Vector2 pos)
	{
		Position = pos;
		PositionPrev = pos;
	}

	public T AddComponent<T>() where T : EntityComponent, new()
	{
		T c = new T();
		c.Owner = this;
		components.Add(c);
		return c;
	}

	public T GetComponent<T>() where T : class
	{
		for (int i = 0; i < components.Count; i++)
		{
			T c = components[i] as T;
			if (c != null)
				return c;
		}
		return null;
	}

	public virtual void Start()
	{
		if (IsStarted)
			return;
		IsStarted = true;
		PositionPrev = Position;
		UpdateOrder.RegisterUpdate(EntityUpdateOrder.UPDATE_BEFORE, runDeferred);
		for (int i = 0; i < components.Count; i++)
			components[i].Start();
		if (OnStart != null)
			OnStart(this);
	}

	public virtual void Update(float deltatime)
	{
	}

	/// <summary>
	/// Raises OnDestroy once; the manager removes the entity after the current update.
	/// </summary>
	public virtual void Destroy()
	{
		if (destroyed)
			return;
		destroyed = true;
		if (IsStarted && UpdateOrder != null)
		{
			UpdateOrder.UnregisterUpdate(EntityUpdateOrder.UPDATE_BEFORE, runDeferred);
			for (int i = 0; i < components.Count; i++)
				components[i].Destroy();
		}
		if (OnDestroy != null)
			OnDestroy(this);
	}

	/// <summary>
	/// May other enter or share this entity's cell.
	/// </summary>
	public abstract bool CanPasstrough(Entity other);

	public abstract bool IsVulnurable(AttackType attackType);

	/// <summary>
	/// A living entity vulnerable to the attack dies (see Killed).
	/// </summary>
	public void Attack(Entity attacker, AttackType attackType)
	{
		if (!Alive || destroyed || !IsVulnurable(attackType))
			return;
		Alive = false;
		MoveVector = null;
		Killed(attacker, attackType);
	}

	/// <summary>
	/// Default death: the entity is destroyed.
	/// </summary>
	protected virtual void Killed(Entity attacker, AttackType attackType)
	{
		Destroy();
	}

	/// <summary>
	/// Runs the action at the start of the entity's next update step (before anything moves).
	/// </summary>
	internal void RunBeforeNextUpdate(Action action)
	{
		deferred.Add(action);
	}

	private void runDeferred(float deltatime)
	{
		if (deferred.Count == 0)
			return;
		var actions = deferred.ToArray();
		deferred.Clear();
		for (int i = 0; i < actions.Length; i++)
			actions[i]();
	}

	/// <summary>
	/// Appends the cells the entity covers: one at a cell centre, two or four between centres.
	/// </summary>
	public void GetOcculudedPoints(ref List<MapPosition> points)
	{
		int x0, x1, y0, y1;
		cellRange(position.x, out x0, out x1);
		cellRange(position.y, out y0, out y1);
		for (int x = x0; x <= x1; x++)
			for (int y = y0; y <= y1; y++)
				points.Add(new MapPosition(x, y));
	}

	private const float cellEpsilon = 0.0001f;

	private static void cellRange(float v, out int min, out int max)
	{
		int r = Mathf.FloorToInt(v + 0.5f);
		if (Mathf.Abs(v - r) < cellEpsilon)
		{
			min = max = r;
		}
		else
		{
			min = Mathf.FloorToInt(v);
			max = min + 1;
		}
	}

	private static bool sameCells(Vector2 a, Vector2 b)
	{
		int ax0, ax1, ay0, ay1, bx0, bx1, by0, by1;
		cellRange(a.x, out ax0, out ax1);
		cellRange(a.y, out ay0, out ay1);
		cellRange(b.x, out bx0, out bx1);
		cellRange(b.y, out by0, out by1);
		return ax0 == bx0 && ax1 == bx1 && ay0 == by0 && ay1 == by1;
	}
}
