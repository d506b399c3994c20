/*
 * Exercises scene parts against the stub engine by building game objects, attaching parts and
 * driving them with EventTrigger calls, button clicks, FrameLoop.Step frames or direct method
 * calls, then asserting on what can be observed: active flags, velocities, stacks and bytes. Force
 * and Speed make receivers countable, because each run of an ApplyForce is expected to add 2 to x
 * velocity. Find and Until come from the World base, and several tests rely on Object.Destroy
 * taking effect only when a frame is stepped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The parts that scenes are made of.
/// </summary>
public class PartsTests : World
{
	/// <summary>
	/// The child only gets the parent's transform as its parent, so it is active in the hierarchy
	/// exactly while the parent is.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	/// <summary>
	/// The force is (1,0,0) with multiplier 2, so each run is expected to add 2 to x velocity;
	/// after n runs, Speed reads 2n.
	/// </summary>
	static ApplyForce Force(GameObject obj)
	{
		obj.AddComponent<Rigidbody>();
		ApplyForce force = obj.AddComponent<ApplyForce>();
		force.force = new Vector3(1, 0, 0);
		force.multiplier = 2;
		return force;
	}

	static float Speed(GameObject obj)
	{
		return obj.GetComponent<Rigidbody>().velocity.x;
	}

	/// <summary>
	/// Records every index it is handed, in order, so the test can count how often a
	/// GenericEventReceiver reached it.
	/// </summary>
	class Handler : GenericEventHandler
	{
		public List<int> triggered = new List<int>();

		public override System.Type GetEnumType() { return typeof(ClientEvents.EventType); }

		public override void TriggerGenericEvent(int zEventIndex) { triggered.Add(zEventIndex); }
	}

	[Fact]
	public void EventTriggersFireTheFirstMatchUnlessDisabledAndObjectsWithoutThemRunTheirReceivers()
	{
		GameObject obj = new GameObject("Triggered");
		Force(obj);
		EventTrigger first = obj.AddComponent<EventTrigger>();
		EventTrigger second = obj.AddComponent<EventTrigger>();
		first.triggerName = second.triggerName = "Go";
		int secondFired = 0;
		second.Triggered += () => secondFired++;
		// Only the first matching trigger is expected to fire: speed goes from 0 to 2 and the
		// second trigger's Triggered handler never runs.
		EventTrigger.TriggerEventOn(obj, "Go");
		Assert.Equal(2, Speed(obj));
		Assert.Equal(0, secondFired);

		first.triggerEnabled = false;
		// With the first trigger disabled, the named trigger is expected to move nothing, yet
		// TriggerEventsOn still runs the receivers, taking speed from 2 to 4.
		EventTrigger.TriggerEventOn(obj, "Go");
		Assert.Equal(2, Speed(obj));
		EventTrigger.TriggerEventsOn(obj);
		Assert.Equal(4, Speed(obj));
		second.useGameObjectAsEnableSetting = true;
		// Once the second trigger follows its game object's active state, deactivating the object
		// is expected to stop TriggerEventsOn, leaving speed at 4.
		obj.SetActive(false);
		EventTrigger.TriggerEventsOn(obj);
		Assert.Equal(4, Speed(obj));

		GameObject plain = new GameObject("Plain");
		Button button = plain.AddComponent<Button>();
		Force(plain);
		GenericEventReceiver generic = plain.AddComponent<GenericEventReceiver>();
		Handler handler = plain.AddComponent<Handler>();
		generic._EventTarget = handler;
		generic._EventIndex = 3;
		// Plain has no EventTrigger, so TriggerEventsOn is expected to run its receivers directly
		// (speed 2), and a click on its Button runs them again (speed 4), with index 3 reaching
		// the handler once per run.
		EventTrigger.TriggerEventsOn(plain);
		Assert.Equal(2, Speed(plain));
		button.onClick.Invoke();
		Assert.Equal(4, Speed(plain));
		Assert.Equal(new List<int> { 3, 3 }, handler.triggered);
	}

	[Fact]
	public void ReceiversCallDestroyEmitAnimateAndLoad()
	{
		GameObject target = new GameObject("Target");
		Force(target);
		GameObject emitter = new GameObject("Emitter");
		ParticleSystem particles = emitter.AddComponent<ParticleSystem>();
		ParticleSystem sparks = Child(emitter, "Sparks").AddComponent<ParticleSystem>();
		// Emission starts off on the child so that the test can see EmitParticles switch it back
		// on through the hierarchy.
		sparks.enableEmission = false;
		GameObject obj = new GameObject("Receivers");
		Animation animation = obj.AddComponent<Animation>();
		AnimationClip clip = new AnimationClip { name = "Wave" };
		animation.AddClip(clip, "Wave");

		CallFunction call = obj.AddComponent<CallFunction>();
		call.targetObject = target;
		call.functionName = "Trigger";
		obj.AddComponent<DestroyObject>().gameObjectToDestroy = target;
		obj.AddComponent<EmitParticles>().particleEmitter = particles;
		EvaluateAnimationFrame evaluate = obj.AddComponent<EvaluateAnimationFrame>();
		evaluate.animationObject = animation;
		evaluate.clip = clip;
		obj.AddComponent<LoadLevel>().levelName = "Track";
		obj.AddComponent<GenericEventReceiver>();
		EventTrigger.TriggerEventsOn(obj);

		Assert.Equal(2, Speed(target));
		// DestroyObject only queues the target, so it still counts as alive until FrameLoop.Step
		// ends a frame and the queued destroy takes effect.
		Assert.True(target);
		Assert.True(particles.isPlaying);
		Assert.True(sparks.enableEmission);
		Assert.False(animation["Wave"].enabled);
		Assert.Equal(1, animation["Wave"].weight);
		Assert.Equal("Track", Application.loadedLevelName);
		FrameLoop.Step(0f);
		Assert.False(target);
	}

	[Fact]
	public void ScreensChangeThroughTheirTransitionsOnAStack()
	{
		Program.BuildScene().SetActive(true);
		FrameLoop.Step(0.1f);
		UIScreenController screens = UIScreenController.Instance;
		GameObject name = Find("Name");
		GameObject waiting = Find("Waiting");
		// An OFF transition with context Controller under Waiting, expected to run only when
		// Controller is the screen being entered.
		UIScreenTransition toController = Child(waiting, "ToController").AddComponent<UIScreenTransition>();
		toController._Type = UIScreenTransition.Type.OFF;
		toController._context = "Controller";

		screens.DoTransition("Waiting");
		Assert.True(name.activeSelf && waiting.activeSelf);
		// Mid-transition both screens stay active, yet neither canvas group blocks raycasts, so no
		// screen takes touches until the transition ends.
		Assert.False(name.GetComponent<CanvasGroup>().blocksRaycasts || waiting.GetComponent<CanvasGroup>().blocksRaycasts);
		Assert.True(screens.TransitionActive(UIScreenTransition.Type.ON));
		Until(() => !screens.AnyTransitionActive());
		Assert.False(name.activeSelf);
		Assert.True(waiting.GetComponent<CanvasGroup>().blocksRaycasts);

		// Going back to Name is not a move to Controller, so toController is expected to stay
		// inactive.
		screens.DoTransition("Name");
		Assert.False(toController.Active);
		Until(() => !screens.AnyTransitionActive());
		screens.DoTransition("Waiting");
		Until(() => !screens.AnyTransitionActive());
		screens.DoTransition("Controller");
		Assert.True(toController.Active);
		Assert.Equal("Controller", screens.CurrentScreenKey);
		// Taking 2 off the stack is expected to bring Name back as the current screen, and an
		// unknown key leaves the current screen as it was.
		screens.RemoveScreenFromStack(2);
		Assert.Equal("Name", screens.CurrentScreenKey);
		screens.DoTransition("Nowhere");
		Assert.Equal("Name", screens.CurrentScreenKey);
	}

	static GameObject Effect(Timeline timeline, float startTime, float duration)
	{
		// Each effect is its own child of the timeline, active only while the timeline's time lies
		// inside its start and duration.
		TimelineEffect effect = Child(timeline.gameObject, "Effect").AddComponent<TimelineEffect>();
		effect._StartTime = startTime;
		effect._Duration = duration;
		return effect.gameObject;
	}

	[Fact]
	public void TimelinesPlayPauseUnlessToldNotToAndGoToATime()
	{
		Timeline timeline = new GameObject("Timeline").AddComponent<Timeline>();
		GameObject first = Effect(timeline, 0f, 0.5f);
		GameObject second = Effect(timeline, 0.5f, 0.5f);
		PauseTimeline pause = Child(timeline.gameObject, "Pause").AddComponent<PauseTimeline>();
		pause._StartTime = 0.4f;

		timeline.Play();
		// Effects cover 0 to 0.5 and 0.5 to 1.0, with a pause at 0.4; at 0.3 only the first is
		// expected to be active, and the next 0.3 step crosses the pause and stops playback.
		FrameLoop.Step(0.3f);
		Assert.True(first.activeSelf && !second.activeSelf);
		FrameLoop.Step(0.3f);
		Assert.False(timeline.isPlaying);
		timeline.Play();
		FrameLoop.Step(0.3f);
		Assert.True(!first.activeSelf && second.activeSelf);
		// This step runs past 1.0, the end of the last effect, so the timeline is expected to stop
		// with the second effect left active.
		FrameLoop.Step(0.5f);
		Assert.False(timeline.isPlaying);
		Assert.True(second.activeSelf);

		timeline.GotoTime(0.2f);
		Assert.True(first.activeSelf && !second.activeSelf);
		GameObject disable = new GameObject("Disable");
		disable.AddComponent<DisablePauseTimelineEvent>().pauseTimeline = pause;
		EventTrigger.TriggerEventsOn(disable);
		// From 0.2, a 0.5 step crosses the pause at 0.4 again; with that pause disabled and
		// Play(true), playback is expected to go on.
		timeline.Play(true);
		FrameLoop.Step(0.5f);
		Assert.True(timeline.isPlaying);
	}

	/// <summary>
	/// Reads a private instance field by reflection; a wrong name makes GetField give null and
	/// GetValue throw, and a wrong T makes the cast throw.
	/// </summary>
	static List<T> Serialized<T>(object effect, string field)
	{
		return (List<T>)effect.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(effect);
	}

	[Fact]
	public void VirtualTargetsAreFoundByKeyAndRebound()
	{
		TL_VirtualTargetList list = new GameObject("Targets").AddComponent<TL_VirtualTargetList>();
		GameObject main = new GameObject("Main");
		GameObject side = new GameObject("Side");
		foreach (GameObject obj in new[] { main, side })
		{
			obj.AddComponent<Camera>();
			obj.AddComponent<Renderer>();
			list._Entries.Add(new TL_VirtualTargetList.Entry { _Key = obj.name, _Object = obj });
		}
		TL_VirtualCameraEffect cameraEffect = new GameObject("CameraEffect").AddComponent<TL_VirtualCameraEffect>();
		TL_VirtualMaterialEffect materialEffect = new GameObject("MaterialEffect").AddComponent<TL_VirtualMaterialEffect>();
		// As the engine fills them from the saved scene.
		Serialized<TL_VirtualCameraKeyframeTarget>(cameraEffect, "_CameraVirtualTargets").Add(new TL_VirtualCameraKeyframeTarget(main));
		Serialized<TL_VirtualMaterialKeyframeTarget>(materialEffect, "_MaterialVirtualTargets").Add(new TL_VirtualMaterialKeyframeTarget(main));
		// Both targets were built from Main, so they are expected to record its name as the key
		// and resolve to its Camera and Renderer.
		TL_VirtualCameraKeyframeTarget camera = (TL_VirtualCameraKeyframeTarget)cameraEffect.GetTargetObject(0);
		TL_VirtualMaterialKeyframeTarget material = (TL_VirtualMaterialKeyframeTarget)materialEffect.GetTargetObject(0);
		Assert.Equal("Main", camera._targetObjectKey);
		Assert.Same(main, camera.Target);
		Assert.Same(main.GetComponent<Camera>(), camera._Camera);
		Assert.Same(main.GetComponent<Renderer>(), material.GetRenderer());

		// Rebinding to Side is expected to swap both targets over without adding any; a product of
		// 1 means each effect still holds one target.
		cameraEffect.FixupTimeline(side);
		materialEffect.FixupTimeline(side);
		Assert.Equal(1, cameraEffect.GetTargetCount() * materialEffect.GetTargetCount());
		Assert.Same(side, camera.Target);
		Assert.Same(side.GetComponent<Camera>(), camera._Camera);
		Assert.Same(side.GetComponent<Renderer>(), material.GetRenderer());

		GameObject replacement = new GameObject("Replacement");
		// Entry 1 is Side's key; once Side is destroyed at the end of the frame, the camera target
		// is expected to follow that key to the replacement object.
		list._Entries[1]._Object = replacement;
		Object.Destroy(side);
		FrameLoop.Step(0f);
		Assert.Same(replacement, camera.Target);
	}

	[Fact]
	public void StartStatesAreEnforced()
	{
		GameObject shown = new GameObject("Shown");
		shown.SetActive(false);
		// Shown is inactive when its enforcer is added, so the stub gives that enforcer no Awake;
		// both states are expected to be applied just by adding the controller, without stepping a
		// frame.
		shown.AddComponent<GameObjectStateEnforcer>();
		GameObject hidden = new GameObject("Hidden");
		hidden.AddComponent<GameObjectStateEnforcer>()._RuntimeStartState = GameObjectStateEnforcer.State.DISABLED;
		new GameObject("States").AddComponent<GameObjectStateController>();
		Assert.True(shown.activeSelf);
		Assert.False(hidden.activeSelf);
	}

	[Fact]
	public void MessagesHaveTheirExactBytes()
	{
		// Ten is binary 01010, so the second and fourth flags map to bits 1 and 3.
		Assert.Equal(10, ControlBitPacking.Encode(false, true, false, true, false));
		bool left, right, accel, brake, respot;
		// 37 is binary 100101: bits 0 and 2 give left and accel, and bit 5 lies past the five
		// flags and is expected to be ignored.
		ControlBitPacking.Decode(32 | 5, out left, out right, out accel, out brake, out respot);
		Assert.Equal(new[] { true, false, true, false, false }, new[] { left, right, accel, brake, respot });

		ControlBitPacking.NameMessage name = new ControlBitPacking.NameMessage { _Name = "Bob" };
		// A length byte of 3, then each character as two little-endian bytes: B is 66, o is 111, b
		// is 98.
		Assert.Equal(new byte[] { 3, 66, 0, 111, 0, 98, 0 }, name.ToBytes());
		ControlBitPacking.NameMessage read = new ControlBitPacking.NameMessage();
		read.PopulateFromBytes(name.ToBytes());
		Assert.Equal("Bob", read._Name);

		ControlBitPacking.ColourMessage colour = new ControlBitPacking.ColourMessage { _MessageType = 2, Colour = new Color32(1, 2, 3, 4) };
		byte[] bytes = ControlBitPacking.ObjectToByteArray(colour);
		// The message type byte comes first, then the colour's r, g, b and a; reading back from a
		// zero-padded 1024-byte buffer is expected to ignore the padding.
		Assert.Equal(new byte[] { 2, 1, 2, 3, 4 }, bytes);
		byte[] buffer = new byte[1024];
		bytes.CopyTo(buffer, 0);
		Assert.Equal(4, ControlBitPacking.ByteArrayToObject<ControlBitPacking.ColourMessage>(buffer).Colour.a);
	}

	[Fact]
	public void ListPoolHandsBackReleasedListsEmpty()
	{
		List<int> list = ListPool<int>.Get();
		list.Add(1);
		ListPool<int>.Release(list);
		// The released list comes back emptied, and with the pool then empty the next Get is
		// expected to hand out a new list.
		Assert.Same(list, ListPool<int>.Get());
		Assert.Empty(list);
		Assert.NotSame(list, ListPool<int>.Get());
	}

	[Fact]
	public void OrdinalsFollowTheLastDigitButTheTeens()
	{
		// The suffix follows the last digit, except where the last two digits are 11 to 13: 111
		// gets th, while 101 gets st.
		Assert.Equal(new[] { "1st", "2nd", "3rd", "4th", "11th", "12th", "13th", "21st", "22nd", "23rd", "101st", "111th" }, new[] { 1, 2, 3, 4, 11, 12, 13, 21, 22, 23, 101, 111 }.Select(MathUtils.IntToOrdinalString));
	}
}
