/*
 * Runs a strip-sorting puzzle: a picture is cut into vertical strips, shown in shuffled order, and
 * the player drags strips sideways until each sits in its own slot. GenerateSliders fills the
 * static list and wires each sprite's mouse-down to SliderDown. On release, SliderDown picks a
 * target with GetNearestSlider, moves the strips in between with ShiftSliders and drops the
 * dragged group into the freed slots. GlueSliders links strips that sit beside their true
 * neighbour into parent/child chains, which later drags and bound checks treat as one unit. All
 * state is static, so only one puzzle runs at a time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SlidersGame
{
	/// <summary>
	/// Screen margins in pixels: slot i sits at x = OFFSET_LEFT + sliderWidth * i and y =
	/// OFFSET_BOTTOM, and a drag is clamped between OFFSET_LEFT and the screen width minus
	/// OFFSET_RIGHT.
	/// </summary>
	public const int OFFSET_LEFT = 300;
	public const int OFFSET_RIGHT = 300;
	public const int OFFSET_BOTTOM = 560;
	public const int OFFSET_TOP = 150;

	/// <summary>
	/// Number of slots; IsEndBlock treats slidersCount - 1 as the last index.
	/// </summary>
	private static int slidersCount = 0;
	private static float sliderWidth = 0f;
	/// <summary>
	/// Every strip of the current puzzle; GetSliderAt searches it by current index.
	/// </summary>
	private static List<Slider> slidersList = new List<Slider>();

	/// <summary>
	/// Cuts the first picture of the given group and chapter into pieces vertical strips and deals
	/// them into a random order of slots, then builds and places one sprite per strip.
	/// </summary>
	public static void GenerateSliders(string group, int chapter, int pieces = 10)
	{
		slidersList.Clear();
		Texture2D texture = Resources.Load ("story_pics/" + group + "/" + chapter + "/1") as Texture2D;
		slidersCount = pieces;
		// Both operands are int, so the width is truncated before it becomes a float: a 1005-pixel
		// picture cut into 10 gives 100, and the last 5 columns belong to no strip.
		sliderWidth = texture.width / pieces;

		List<int> indices = new List<int> ();
		for (int i = 0; i < pieces; i++) {
			indices.Add (i);
		}

		for (int i = 0; i < pieces; i++) 
		{
			Rect rect = new Rect (sliderWidth * i, 0, sliderWidth, texture.height);

			// Drawing from the remaining indices and then removing the drawn one gives each slot
			// to exactly one strip, so index is a permutation of 0..pieces-1 while position keeps
			// the strip's true slot i.
			int randomIndex = UnityEngine.Random.Range (0, indices.Count);
			Slider slider = new Slider ();

			slider.texture = HOGenerator.CropTexture (texture, rect);
			slider.position = i;
			slider.index = indices [randomIndex];
			slidersList.Add (slider);
			indices.RemoveAt (randomIndex);

		}

		foreach (Slider slider in slidersList) {
			slider.sprite = Sprite.Create ("slider_" + slider.position, Shader.Find ("evnodor/Sprites/Normal"), slider.texture);
			slider.sprite.transform.parent = Scene.CurrentScene.transform;
			slider.sprite.HotSpotToCenter ();
			// Placed by the shuffled index, not by position, so the picture starts out scrambled.
			slider.pos = new Vector3 (sliderWidth * slider.index + OFFSET_LEFT, OFFSET_BOTTOM, -10);
			slider.sprite.visible = true;
			slider.sprite.ignoreMouse = false;
			slider.sprite.opacity = 1;
			slider.sprite.onMouseDown += (_) => SliderDown (slider);		
			slider.sprite.Show ();
			// The cropped texture is only needed until the sprite is built.
			slider.texture = null;
		}
	}

	/// <summary>
	/// Starts a drag. The first callback given to App.TrackMouse follows the pointer; the second
	/// runs on release and settles the move.
	/// </summary>
	static void SliderDown(Slider slider)
	{
		slider.startPos = slider.pos;

		AudioSystem.PlaySound ("ho/heap_pick");

		int lastIndex = slider.index;
		Vector3 oldPos = slider.startPos;
		// Throughout this class, direction true means toward higher indices (right) and false
		// toward lower ones.
		bool direction = false;
		
		App.TrackMouse (
			(p1)=>{
				float pos = p1.x;
				// Clamps the pointer so the strip cannot be dragged into the side margins.
				if(pos < OFFSET_LEFT)
				{
					pos = OFFSET_LEFT;
				}
				else
				if(pos > App.ScreenWidth - OFFSET_RIGHT)
				{
					pos = App.ScreenWidth - OFFSET_RIGHT;
				}


				// Delta is taken from the previous frame's x, so glued strips move by the same
				// amount as the dragged one.
				Vector3 delta = new Vector3(pos - oldPos.x, 0f, 0f);
				Vector3 pos_ = slider.pos;
				pos_.x = pos;
				// z -100 lifts the dragged strip in front of the resting strips, which sit at z
				// -10.
				pos_.z = -100;
				slider.pos = pos_;
				oldPos = pos_;
				
				// Walks both ways along the glued chain so the whole group follows the pointer.
				Slider tmp = slider.parent;
				while(tmp != null)
				{
					Vector3 pos1 = tmp.pos;
					pos1.z = -100;
					tmp.pos = pos1;
					tmp.pos += delta;
					tmp = tmp.parent;
				}

				tmp = slider.child;
				while(tmp != null)
				{
					Vector3 pos1 = tmp.pos;
					pos1.z = -100;
					tmp.pos = pos1;
					tmp.pos += delta;
					tmp = tmp.child;
				}



			},
			(p2)=>{
				AudioSystem.PlaySound("ho/heap_put");

				// The blocker stops further input while strips animate; it is hidden by the timer
				// at the end, or at once on a win.
				Scene.CurrentScene.m_inputBlocker.Show();
				direction = p2.x > slider.startPos.x;
				// A chain that holds slot 0 can only go right and one that holds the last slot can
				// only go left, whichever side the pointer was released on.
				if(IsStartBlock(slider))
				{
					direction = true;
				}
				else
				if(IsEndBlock(slider))
				{
					direction = false;
				}

				Debug.Log("direction start " + direction);
				// GetNearestSlider may flip direction through ref so it matches the side the
				// target is actually on.
				Slider nearestSlider = GetNearestSlider(slider, ref direction);
				// The target's position and index are saved before ShiftSliders rewrites indices
				// and starts moving it.
				Vector3 tmpPos = nearestSlider.pos;
				int tmpIndex = nearestSlider.index;

				ShiftSliders(slider, nearestSlider, direction);

				// The chain end facing the move takes the target slot. Example: a chain at indices
				// 2,3 dragged right onto target 5; strips at 4 and 5 go to 2 and 3, the end at 3
				// moves to 5, and the loops below give its parent 4.
				if(direction)
				{
					slider = GetHighestInChain (slider);
				}
				else
				{
					slider = GetLowestInChain (slider);
				}

				slider.Move(tmpPos);
				slider.index = tmpIndex;

				bool useChain = false;

				Slider slider_tmp = null;

				{
					// Parents get consecutive lower indices and children consecutive higher ones,
					// each animated to its slot, so the chain stays contiguous around the landed
					// end.
					if(slider.parent != null)
					{
						slider_tmp = slider.parent;
						slider_tmp.index = slider.index - 1;
						slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

						useChain = true;
	
						while(useChain)
						{
							if(slider_tmp.parent != null)
							{
								int index = slider_tmp.index - 1;
								slider_tmp = slider_tmp.parent;
								slider_tmp.index = index;
								slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

							}
							else
							{
								useChain = false;
							}
						}

					}

					if(slider.child != null)
					{
						slider_tmp = slider.child;
						slider_tmp.index = slider.index + 1;
						slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

						useChain = true;
						
						while(useChain)
						{
							if(slider_tmp.child != null)
							{
								int index = slider_tmp.index + 1;
								slider_tmp = slider_tmp.child;
								slider_tmp.index = index;
								slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));
							}
							else
							{
								useChain = false;
							}
						}
						
					}
				}

				// IsWin compares every strip's index with its position.
				if(IsWin())
				{
					Scene.CurrentScene.m_inputBlocker.Hide();
					Win();
				}
				else
				{
					// Gluing runs only after the indices are final, so new neighbours join chains
					// before the next drag.
					GlueSliders();
				}

				Scene.CurrentScene.AddTimer(0.5f,timer=>{ Scene.CurrentScene.m_inputBlocker.Hide(); });
			}
		);
	}

	/// <summary>
	/// Makes room for the dragged chain by moving every strip between it and the target the other
	/// way by the chain's length. Indices change at once; the sprites animate over Move's 0.2 s.
	/// </summary>
	static void ShiftSliders(Slider movedSlider, Slider nearestSlider, bool direction)
	{
		Debug.Log ("Shiftsliders. Moved slider" + movedSlider.name + " nearest " + nearestSlider.name + " direction " + direction);

		AudioSystem.PlaySound("puzzles/elements_swap");

		List<Slider> slidersToShift = new List<Slider> ();
		slidersToShift.Add (movedSlider);

		// lowIndex and highIndex end as the indices of the chain's outermost parent and child,
		// which relies on glued strips having consecutive indices.
		int lowIndex = movedSlider.index;
		int highIndex = movedSlider.index;
		bool useChain = false;

		Slider slider_tmp = null;

		if(movedSlider.parent != null)
		{
			slider_tmp = movedSlider.parent;
			slidersToShift.Add(slider_tmp);
			lowIndex = slider_tmp.index;
			
			useChain = true;
			
			while(useChain)
			{
				if(slider_tmp.parent != null)
				{
					slider_tmp = slider_tmp.parent;
					slidersToShift.Add(slider_tmp);
					lowIndex = slider_tmp.index;
				}
				else
				{
					useChain = false;
				}
			}
			
		}

		if(movedSlider.child != null)
		{
			slider_tmp = movedSlider.child;
			slidersToShift.Add (slider_tmp);
			highIndex = slider_tmp.index;
			Debug.Log("hinghIndex = " + highIndex);

			useChain = true;
			
			while(useChain)
			{
				if(slider_tmp.child != null)
				{
					slider_tmp = slider_tmp.child;
					slidersToShift.Add(slider_tmp);
					highIndex = slider_tmp.index;
					Debug.Log("hinghIndex = " + highIndex);
				}
				else
				{
					useChain = false;
				}
			}
			
		}

		// The shift equals the chain length: with a 3-strip chain, each strip passed moves 3
		// slots.
		int distance = slidersToShift.Count;

		Debug.Log ("shift distance " + distance);
		Debug.Log ("direction x " + direction);

		if(direction)
		{
			Debug.Log("from " + (highIndex + 1) + " to " + nearestSlider.index);
			// Moving right, each strip from just past the chain up to the target shifts down by
			// distance.
			for(int i = highIndex + 1; i <= nearestSlider.index;i++)
			{
				Slider tmpSlider = GetSliderAt(i);

				// The Contains check keeps a strip that was already shifted as part of another
				// chain from being shifted a second time.
				if(!slidersToShift.Contains(tmpSlider) && tmpSlider != null)
				{
					Debug.Log("i " + i);
					slidersToShift.Add(tmpSlider);
					tmpSlider.index -= distance;
					tmpSlider.Move(new Vector3(sliderWidth * tmpSlider.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

					// A passed strip brings its glued parents and children along by the same
					// distance, so chains stay intact.
					if(tmpSlider.parent != null)
					{
						slider_tmp = tmpSlider.parent;
						slidersToShift.Add(slider_tmp);
						slider_tmp.index -= distance;
						slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

						useChain = true;
						
						while(useChain)
						{
							if(slider_tmp.parent != null)
							{
								slider_tmp = slider_tmp.parent;
								slidersToShift.Add(slider_tmp);
								slider_tmp.index -= distance;
								slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));
							}
							else
							{
								useChain = false;
							}
						}
						
					}

					if(tmpSlider.child != null)
					{
						slider_tmp = tmpSlider.child;
						slidersToShift.Add(slider_tmp);
						slider_tmp.index -= distance;
						slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

						useChain = true;
						
						while(useChain)
						{
							if(slider_tmp.child != null)
							{
								slider_tmp = slider_tmp.child;
								slidersToShift.Add(slider_tmp);
								slider_tmp.index -= distance;
								slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));
							}
							else
							{
								useChain = false;
							}
						}
					}
				}
			}
		}
		else
		{
			Debug.Log("from2 " + nearestSlider.index + " to " + (lowIndex - 1));
			// Moving left mirrors the branch above: strips from just below the chain down to the
			// target shift up by distance.
			for(int i = lowIndex - 1; i >= nearestSlider.index;i--)
			{
				Slider tmpSlider = GetSliderAt(i);

				if(!slidersToShift.Contains(tmpSlider) && tmpSlider != null)
				{
					Debug.Log("slider at index " + i + " name = " + tmpSlider.name);
					tmpSlider.index += distance;
					Debug.Log("new index = " + tmpSlider.index);
					slidersToShift.Add(tmpSlider);
					tmpSlider.Move(new Vector3(sliderWidth * tmpSlider.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

					if(tmpSlider.parent != null)
					{
						slider_tmp = tmpSlider.parent;
						slider_tmp.index += distance;
						slidersToShift.Add(slider_tmp);
						slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

						useChain = true;
						
						while(useChain)
						{
							if(slider_tmp.parent != null)
							{
								slider_tmp = slider_tmp.parent;
								slider_tmp.index += distance;
								slidersToShift.Add(slider_tmp);
								slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));
							}
							else
							{
								useChain = false;
							}
						}
						
					}

					if(tmpSlider.child != null)
					{
						slider_tmp = tmpSlider.child;
						slider_tmp.index += distance;
						slidersToShift.Add(slider_tmp);
						slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));

						useChain = true;
						
						while(useChain)
						{
							if(slider_tmp.child != null)
							{
								slider_tmp = slider_tmp.child;
								slider_tmp.index += distance;
								slidersToShift.Add(slider_tmp);
								slider_tmp.Move(new Vector3(sliderWidth * slider_tmp.index + OFFSET_LEFT, OFFSET_BOTTOM, -10));
							}
							else
							{
								useChain = false;
							}
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Finds the strip the dragged chain lands on. It measures from the chain end facing direction
	/// to every strip outside the chain and keeps the closest. A glued target is then replaced by
	/// its chain's far end, so a whole chain is passed. Finally direction is reset by comparing
	/// indices.
	/// </summary>
	static Slider GetNearestSlider(Slider _slider, ref bool direction)
	{
		float minDist = 5000f;
		Slider nearestSlider = null;
		
		Slider lowestInChain = _slider;
		Slider highestInChain = _slider;
		List<Slider> sliderChain = new List<Slider> ();
		sliderChain.Add(_slider);

		if(_slider.parent != null)
		{
			Slider tmp = _slider.parent;
			sliderChain.Add(tmp);
			lowestInChain = tmp;
			bool useChain = true;
			
			while(useChain)
			{
				if(tmp.parent != null)
				{
					tmp = tmp.parent;
					lowestInChain = tmp;
					sliderChain.Add(tmp);
					
				}
				else
				{
					useChain = false;
				}
			}
		}

		if(_slider.child != null)
		{
			Slider tmp2 = _slider.child;
			sliderChain.Add(tmp2);
			highestInChain = tmp2;
			bool useChain = true;
			
			while(useChain)
			{
				if(tmp2.child != null)
				{
					tmp2 = tmp2.child;
					highestInChain = tmp2;
					sliderChain.Add(tmp2);
				}
				else
				{
					useChain = false;
				}
			}
		}


		if(direction)
			_slider = highestInChain;
		else
			_slider = lowestInChain;

		foreach (Slider slider in slidersList) 
		{
			if(sliderChain.Contains(slider)) 
				continue;
			// The dragged chain is at z -100 and resting strips at z -10, so every candidate has
			// the same z gap and the nearest is in effect the one with the closest x.
			if (Vector3.Distance(_slider.pos, slider.pos) < minDist) 
			{
				minDist = Vector3.Distance (_slider.pos, slider.pos);
				nearestSlider = slider;
			}
		}

		Slider nearest2 = null;
		if(!direction)
		{
			bool useChain = false;
			if(nearestSlider.parent != null)
			{
				nearest2 = nearestSlider.parent;
				useChain = true;
				while(useChain)
				{
					if(nearest2.parent != null)
					{
						nearest2 = nearest2.parent;
					}
					else
					{
						useChain = false;
					}
				}
			}
		}
		else
		{
			Debug.Log("direction positive");
			bool useChain = false;
			if(nearestSlider.child != null)
			{
				Debug.Log("child found " + nearestSlider.child.name);
				nearest2 = nearestSlider.child;
				useChain = true;
				while(useChain)
				{
					if(nearest2.child != null)
					{
						Debug.Log("child found " + nearest2.child.name);
						nearest2 = nearest2.child;
					}
					else
					{
						useChain = false;
					}
				}
			}

		}

		if(nearest2 != null)
		{
			nearestSlider = nearest2;
		}
	

		Debug.Log("nearest2 + " + nearestSlider.name);
		Debug.Log("indexes: nearestSlider.index " + nearestSlider.index + " _slider.index " + _slider.index);
		// Example: the reference end at index 4 and a target at 2 gives direction false.
		if(nearestSlider.index < _slider.index)
		{
			direction = false;
		}
		else
		{
			direction = true;
		}

		return nearestSlider;
	}


	
	/// <summary>
	/// Links each strip to the strip in the next slot when that one is its true right-hand
	/// neighbour (position + 1), and to the previous slot when that one is its true left-hand
	/// neighbour. Links are only added here, so glued strips stay together. Example: position 3 at
	/// index 5 and position 4 at index 6 become parent and child.
	/// </summary>
	static void GlueSliders()
	{

		foreach(Slider slider in slidersList)
		{
			// For the first and last slots GetSliderAt finds nothing and logs it; the index bounds
			// in the conditions skip those cases.
			Slider tmp = GetSliderAt(slider.index + 1);
			if(slider != null && slider.index + 1 < slidersList.Count && tmp != null && tmp.position == slider.position + 1)
			{
				slider.child = GetSliderAt(slider.index + 1);
			}

			tmp = GetSliderAt(slider.index - 1);
			if(slider != null && slider.index > 0 && tmp != null &&  tmp.position == slider.position - 1)
			{
				slider.parent = GetSliderAt(slider.index - 1);
			}

			if(slider == null)
			{
				Debug.Log("!!! NULL SLIDER !!!");
			}
			if(tmp == null)
			{
				Debug.Log("!!! NULL TMP SLIDER !!!");
			}
		}
	}


	/// <summary>
	/// Linear search returning the first strip whose current index matches, or null when none does.
	/// </summary>
	static Slider GetSliderAt(int index)
	{
		foreach(Slider slider in slidersList)
		{
			if(slider.index == index)
			{
				return slider;
			}
		}
		Debug.Log ("slider at " + index + " is NULL");
		return null;
	}

	/// <summary>
	/// Follows parent links to the chain's leftmost strip.
	/// </summary>
	static Slider GetLowestInChain(Slider _slider)
	{
		while(_slider.parent != null)
		{
			_slider = _slider.parent;
		}
		return _slider;
	}

	/// <summary>
	/// Follows child links to the chain's rightmost strip.
	/// </summary>
	static Slider GetHighestInChain(Slider _slider)
	{
		while(_slider.child != null)
		{
			_slider = _slider.child;
		}
		return _slider;
	}


	/// <summary>
	/// True when the strip or any of its parents holds slot 0.
	/// </summary>
	static bool IsStartBlock(Slider slider)
	{
		if(slider.index == 0)
		{
			return true;
		}

		if(slider.parent != null)
		{
			Slider tmp = slider.parent;
			if(tmp.index == 0)
			{
				return true;
			}

			bool useChain = true;
 			
			while(useChain)
			{
				if(tmp.parent != null)
				{
					tmp = tmp.parent;
					if(tmp.index == 0)
					{
						return true;
					}
				}
				else
				{
					useChain = false;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// True when the strip or any of its children holds the last slot.
	/// </summary>
	static bool IsEndBlock(Slider slider)
	{
		if(slider.index == slidersCount - 1)
		{
			return true;
		}
		if(slider.child != null)
		{
			Slider tmp = slider.child;
			if(tmp.index == slidersCount - 1)
			{
				return true;
			}
			bool useChain = true;
			
			while(useChain)
			{
				if(tmp.child != null)
				{
					tmp = tmp.child;
					if(tmp.index == slidersCount - 1)
					{
						return true;
					}
				}
				else
				{
					useChain = false;
				}
			}
		}
		
		return false;
	}


	/// <summary>
	/// True only when every strip is in its true slot; an empty list also returns true.
	/// </summary>
	static bool IsWin()
	{

		foreach (Slider slider in slidersList) 
		{
			if(slider.index != slider.position)
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Saves completion and stars, with a score of 3 unless a skip was used; after 0.3 s it raises
	/// the stored hints count by one, sets the congrats flag and loads the story scene.
	/// </summary>
	public static void Win()
	{
		Debug.Log ("Slider Win!");
		LevelController.SaveMaxCompleteLevel ();
		if (!LevelController.useSkip) {
			LevelController.currentScore = 3;
		}
		LevelController.SaveLevelScoreForStars();
		Scene.CurrentScene.AddTimer(0.3f,timer=>{
			Debug.Log("win!");
			int count = 0;
			if(GameState.Has("hints_count"))
			{
				// The stored value is read through its text form; count stays 0 if it does not
				// parse as an int.
				int.TryParse(GameState.Get("hints_count", 0).ToString(), out count);
			}

			count ++;
			GameState.Set("hints_count", (float)count);
			GameState.Set("need_show_congrats");
			App.LoadLevel("scene_story");

		});
	}


	/// <summary>
	/// One strip: position is its true slot, fixed at generation; index is its current slot; parent
	/// and child are the glued neighbours to its left and right.
	/// </summary>
	class Slider
	{
		public Texture2D texture;
		public Sprite sprite;
		private int m_index;
		public int position;
		public Slider parent = null;
		public Slider child = null;

		public Vector3 startPos = new Vector3(0f,0f,0f);

		public int index
		{
			get
			{
				return m_index;
			}

			// A negative value is logged as an error but still stored.
			set
			{
				m_index = value;
				if(value < 0)
				{
					Debug.LogError("ALERT! Negative index " + value + " on " + name);
				}
			}
		}

		/// <summary>
		/// Reads the live transform, so during a Move animation it returns an in-between point.
		/// </summary>
		public Vector3 pos
		{
			get
			{
				return sprite.transform.position;
			}
			set
			{
				sprite.transform.position = value;
			}
		}

		public string name
		{
			get
			{
				return sprite.name;
			}
		}

		/// <summary>
		/// Animates the sprite to newPos over 0.2 s; index is not changed here.
		/// </summary>
		public void Move(Vector3 newPos)
		{
			sprite.RunAction (Actions.MoveTo.Create (0.2f, newPos));
		}
	}

}
