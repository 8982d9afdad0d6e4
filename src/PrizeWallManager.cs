/*
 * Builds a horizontally scrolling wall of racks from prize data and lets the player drag, flick or
 * press through a PanControl that calls this object's IPanControl methods. Start lays racks out
 * along spacing and stocks their shelves in order. Update eases this object's x toward the nearest
 * rack whenever no drag or CameraMoveTo coroutine is running. Flicks and arrow buttons go through
 * NextRack and PreviousRack, which start at most one camera coroutine. Pressing an unlocked prize
 * flies it to observeTransform with MoveTowardsPoint, and Deselect or the back event sends it
 * home; while selected is set, panning and pressing do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;

public class PrizeWallManager : MonoBehaviour, IPanControl
{
	public GameObject rackPrefab;
	public WallListData prizeData;
	public List<GameObject> racks;
	public Vector3 origin;
	public int rackCount = 0;
	public int currentIndex = 0;
	public GameObject cameraObj;
	public Transform observeTransform;
	public GraphicFader fader;
	public Text text;
	public GameObject galleryUI;
	public Text selectedText;
	public GameObject selectedUI;
	public PanControl control;
	public Pager pager;
	public GameObject leftUI;
	public GameObject rightUI;
	public AudioSource audioSource;

	/// <summary>
	/// Rack n sits at n times this offset, and Update and CameraMoveTo turn an index back into an x
	/// position with the same value.
	/// </summary>
	public Vector3 spacing = new Vector3(12f, 0f, 0f);
	public float zDistance = 38f;
	private Vector3 startPosition = new Vector3(0f, 0f, 0f);
	public float rotationPerItem = 30f;
	public float startRotation = 90f;

	// Target position for the center
	private float target;

	/// <summary>
	/// isDragging is set by DidMove and cleared by DidStopGesture; isMoving is true while
	/// CameraMoveTo runs. Either one pauses Update's snapping.
	/// </summary>
	private bool isDragging = false;
	private bool isMoving = false;
	/// <summary>
	/// Holds the running CameraMoveTo so NextRack and PreviousRack never start a second one.
	/// </summary>
	private Coroutine cameraMovement;

	/// <summary>
	/// Kept so Select can put the previous prize back at its start position if its return trip was
	/// cut short.
	/// </summary>
	public WallItem selected = null;
	public WallItem lastSelected = null;

	/// <summary>
	/// The current MoveTowardsPoint coroutine. The coroutine clears it when it finishes, and
	/// DidPressBack only acts while it is null.
	/// </summary>
	public Coroutine routine;

	private void Start()
	{
		racks = new List<GameObject>();
		int totalCount = prizeData.collections.Count;

		control.iDelegate = this;

		rackCount = 0;
		int collectionCount = 0;

		startPosition = new Vector3(0f, 0f, zDistance);
		// Each pass adds one rack at the next offset and stocks its shelves in order until the
		// collections run out. For example, 7 collections on 3-shelf racks give racks holding 3, 3
		// and 1.
		while (totalCount > 0) {
			// Instantiate a rack, place it in the position next to it, count it up
			Rack rack = Instantiate(rackPrefab).GetComponent<Rack>();
			rack.transform.position = startPosition;
			rackCount += 1;
			startPosition += spacing;

			foreach (Shelf shelf in rack.shelves) {
				// On the last rack, any shelves left over after the collections run out stay
				// unstocked.
				if (collectionCount >= prizeData.collections.Count) {
					break;
				}
				shelf.StockCollection(prizeData.collections[collectionCount++]);
				totalCount -= 1;
			}

			racks.Add(rack.gameObject); // Add to the list of racks
		}

		int collected = CountCollected();
		int total = CountTotal();
		UpdateText(collected, total);

		// One pager page per rack. The view starts at index 0, so the left button starts disabled.
		pager.SetMax(racks.Count);
		UpdatePagerCount();
		leftUI.GetComponent<Button>().interactable = false;
		rightUI.GetComponent<Button>().interactable = true;
	}

	private void UpdateText(int collected, int total)
	{
		// If the language controller returns null for the key, the label is left unchanged.
		string prizeDesc = Grid.languageController.GetText("prizewall_collected");
		if (prizeDesc != null) {
			text.text = string.Format(prizeDesc, collected, total);
		}
	}

	/// <summary>
	/// Sums TotalCollected over every shelf of every rack; CountTotal does the same with
	/// TotalItems.
	/// </summary>
	private int CountCollected()
	{
		int count = 0;
		foreach (GameObject rackObj in racks) {
			Shelf[] shelves = rackObj.GetComponent<Rack>().shelves;
			foreach (Shelf shelf in shelves) {
				count += shelf.TotalCollected();
			}
		}

		return count;
	}

	private int CountTotal()
	{
		int count = 0;
		foreach (GameObject rackObj in racks) {
			Shelf[] shelves = rackObj.GetComponent<Rack>().shelves;
			foreach (Shelf shelf in shelves) {
				count += shelf.TotalItems();
			}
		}

		return count;
	}

	private void UpdatePagerCount()
	{
		pager.Select(currentIndex);
	}

	void Update()
	{
		// Smoothly update towards the target if we are on autopilot
		if (!isDragging && !isMoving) {
			// When you are updating every loop, find the closest target
			int closest = Mathf.RoundToInt(transform.position.x / spacing.x);
			// Clamping keeps overshoot past either end snapping to the first or last rack. For
			// example, x = 20 with spacing 12 rounds to index 2, which gives a target of 24.
			closest = Mathf.Clamp(closest, 0, racks.Count - 1);

			// Set target to be that number, not an actual position
			target = closest * spacing.x;
			currentIndex = closest;
			UpdatePagerCount();
			Vector3 pos = transform.position;
			// SmoothStep at t = 0.3 moves about 21.6 % of the remaining gap each frame, so the
			// approach slows as it nears the target.
			pos.x = Mathf.SmoothStep(pos.x, target, 0.3f);
			transform.position = pos;
			disablerLeftRightUI(currentIndex);
		}
	}

	void IPanControl.DidMove(Vector3 direction)
	{
		if (selected == null && !isMoving) {
			if (cameraMovement != null) {
				StopCoroutine(cameraMovement);
				cameraMovement = null;
				isMoving = false;
			}

			direction.y = 0;
			// Only the horizontal part is used, and it is negated, so a drag in +x moves the wall
			// in -x.
			Vector3 dir = new Vector3(-direction.x, 0f, 0f);
			transform.position = transform.position + dir;
			isDragging = true;
		}
	}

	void IPanControl.DidFlick(Vector3 direction)
	{
		if (selected == null && !isMoving) {
			leftUI.GetComponent<Button>().interactable = false;
			rightUI.GetComponent<Button>().interactable = false;
			// A flick toward negative x advances to the next rack. NextRack and PreviousRack then
			// re-enable the buttons for the new index.
			if (direction.x < 0f) {
				NextRack();
			} else {
				PreviousRack();
			}
		}
	}

	void IPanControl.DidStopGesture()
	{
		if (selected == null) {
			isDragging = false;
		}
	}

	void IPanControl.DidPress(Vector3 position)
	{
		if (selected == null && !isMoving) {
			Ray ray = Camera.main.ScreenPointToRay(position);
			RaycastHit hit;
			// Casts up to 100 units from the pressed screen point and only hits colliders on the
			// "Prize" layer.
			if (Physics.Raycast(ray, out hit, 100f, LayerMask.GetMask(new string[] { "Prize" }))) {
				WallItem item = hit.collider.GetComponent<WallItem>();
				if (item != null) {
					Select(item);
				}
			}
		}
	}

	/// <summary>
	/// Sets currentIndex and the pager before moving, then SmoothDamps toward index * spacing over
	/// about 0.3 s until within 0.1. Clearing cameraMovement at the end lets the next NextRack or
	/// PreviousRack start.
	/// </summary>
	private IEnumerator CameraMoveTo(int index)
	{
		leftUI.GetComponent<Button>().interactable = false;
		rightUI.GetComponent<Button>().interactable = false;

		isMoving = true;
		Vector3 targetPoint = (float) index * spacing;
		float smoothTime = 0.3f;
		Vector3 velocity = Vector3.zero;
		currentIndex = index;
		UpdatePagerCount();

		while (Vector3.Distance(transform.position, targetPoint) > 0.1f) {
			transform.position = Vector3.SmoothDamp(transform.position, targetPoint, ref velocity, smoothTime);
			yield return null;
		}

		isMoving = false;
		cameraMovement = null;
	}


	public void NextRack() {
		disablerLeftRightUI(currentIndex + 1);
		// At the last rack the clamped index equals currentIndex, so no move starts. For example,
		// with 3 racks at index 2 the index stays 2.
		int index = Mathf.Clamp(currentIndex + 1, 0, rackCount - 1);
		if (cameraMovement == null && currentIndex != index) {
			cameraMovement = StartCoroutine(CameraMoveTo(index));
		}
	}

	public void PreviousRack() {
		disablerLeftRightUI(currentIndex - 1);
		int index = Mathf.Clamp(currentIndex - 1, 0, rackCount-1);
		if (cameraMovement == null && currentIndex != index) {
			cameraMovement = StartCoroutine(CameraMoveTo(index));
		}
	}

	private void disablerLeftRightUI(int curRack) {
		// Index 0 disables left and the last index disables right; any other value enables both.
		if (curRack == 0)
		{
			leftUI.GetComponent<Button>().interactable = false;
			rightUI.GetComponent<Button>().interactable = true;
		}
		else if (curRack == rackCount - 1)
		{
			leftUI.GetComponent<Button>().interactable = true;
			rightUI.GetComponent<Button>().interactable = false;
		}
		else
		{
			leftUI.GetComponent<Button>().interactable = true;
			rightUI.GetComponent<Button>().interactable = true;
		}
		
	}

	public void Select(WallItem obj)
	{
		// Locked prizes are ignored, and a second prize can't be selected until Deselect runs.
		if (obj.unlocked == false) {
			return;
		}
		if (selected == null) {
			selected = obj;
			galleryUI.SetActive(false);
			selectedUI.SetActive(true);
			selectedText.text = obj.description;
			// Stopping the old routine may leave the last prize partway home, so its position is
			// reset before the new flight starts.
			if (routine != null ) {
				StopCoroutine(routine);
			}
			if (lastSelected != null) {
				lastSelected.transform.position = lastSelected.startPosition;
			}
			routine = StartCoroutine(MoveTowardsPoint(obj.gameObject, observeTransform.position, obj.transform.rotation, true));
			Grid.soundManager.PlaySingle(audioSource, "common_gallery_touch");
		}
	}

	public void Deselect()
	{
		if (selected) {
			galleryUI.SetActive(true);
			selectedUI.SetActive(false);

			// The rotation freeze and the removal of ObjectRotator stop the spin that
			// MoveTowardsPoint added on arrival.
			selected.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezeRotation;

			// Remove the observer
			if (selected.GetComponent<ObjectRotator>()) {
				Destroy(selected.GetComponent<ObjectRotator>());
			}

			if (routine != null) {
				StopCoroutine(routine);
			}
			routine = StartCoroutine(MoveTowardsPoint(selected.gameObject, selected.startPosition, selected.startRotation, false));
			lastSelected = selected;
			selected = null;
		}
	}

	/// <summary>
	/// Moves at 25 units/s and turns at 450°/s until within 0.4, then snaps only the position.
	/// progress counts seconds up to 1, so after 0.5 s the fader reads 0.5 in both directions;
	/// showing fades toward 0 and hiding toward 1.
	/// </summary>
	public IEnumerator MoveTowardsPoint(GameObject obj, Vector3 targetPoint, Quaternion targetRotation, bool toShow)
	{
		float speed = 25f;
		float rotationSpeed = 450f;
		float progress = 0f;

		if (toShow == false) {
			// Forcefully turn off the physics of the prize for now
			obj.GetComponent<Rigidbody>().isKinematic = true;

			obj.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezeRotation;
		}

		while (Vector3.Distance(obj.transform.position, targetPoint) > 0.4f) {
			obj.transform.position = Vector3.MoveTowards(obj.transform.position, targetPoint, Time.deltaTime * speed);
			obj.transform.rotation = Quaternion.RotateTowards(obj.transform.rotation, targetRotation, Time.deltaTime * rotationSpeed);

			progress = Mathf.Clamp(progress + Time.deltaTime, 0f, 1f);
			if (toShow) {
				fader.SetValue(1 - progress);
			} else {
				fader.SetValue(progress);
			}
			yield return null;
		}
		obj.transform.position = targetPoint;
		// When showing, physics comes back on with free rotation, and at most one ObjectRotator is
		// added.
		if (toShow) {
			// Add a observer that spins the prize
			obj.GetComponent<Rigidbody>().isKinematic = false;
			obj.GetComponent<Rigidbody>().constraints &= ~RigidbodyConstraints.FreezeRotation;

			if (!obj.GetComponent<ObjectRotator>()) {
				ObjectRotator rotator = obj.AddComponent<ObjectRotator>();
			}
		}
		routine = null;
	}

	public void DidPressBack()
	{
		// Ignored while a prize is still in flight.
		if (routine == null) {
			Deselect();
		}
	}

	public void BackToMain()
	{
		Grid.gameManager.LoadMenu();
	}

#region Back Button Event
	void OnEnable()
	{
		// Added here and removed in OnDisable, so the wall only hears back events while enabled.
		SingletonBehaviour<EventManager>.Instance.AddListener<OnBackPressedEvent>(OnBackPressed);
	}

	void OnDisable()
	{
		SingletonBehaviour<EventManager>.Instance.RemoveListener<OnBackPressedEvent>(OnBackPressed);
	}

	public void OnBackPressed(OnBackPressedEvent aEvent)
	{
		// Back closes an open prize first and only leaves for the menu when nothing is selected.
		// Unlike DidPressBack, it does not wait for routine.
		if (selected) {
			Deselect();
		} else {
			BackToMain();
		}
	}
#endregion
}
