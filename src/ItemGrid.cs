/*
 * Builds and shows one selection grid per item category (equipment, uniforms, pants, boosts)
 * inside an NGUI scroll view, cloning the disabled template grid once per category and caching the
 * clone in m_grids. A tab click passes a tutorial gate, then ShowItemGrid starts a coroutine that
 * updates the tabs, label, camera and uniform info button, fades the scroller out (with a loading
 * wheel when the grid is new or has changed cards), and then builds the grid the first time or
 * refreshes it afterwards. It then fades back and may center on the equipped card. The
 * isLoadingGrid flag and disabled tab buttons keep a second load from starting while one is
 * running. Card clicks are passed on through the three public events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

using ObjectPersistence;

/// <summary>
/// Owns the cached category grids and forwards card clicks through OnEquipmentClick, OnBoostClick
/// and OnUniformClick.
/// </summary>
public class ItemGrid : MonoBehaviour {

	public enum GridItemType {
		None,
		Bat,
		Glove,
		Cleat,
		Jersey,
		Pants,
		Arms,
		PassiveBoost,
		ActiveBoost
	}

	[System.Serializable]
	public class GridTabButton {

		public GridItemType itemType;
		public TabButton button = null;
	}

	[Header("Navigation")]
	public GridTabButton[] tabButtons;
	public TabGroup gearNavigation;
	public TabGroup boostNavigation;

	[Header("Objects")]
	public UIScrollView scroller;
	/// <summary>
	/// Template grid: ShowGrid clones it once per category with NGUITools.AddChild and places each
	/// clone at its position.
	/// </summary>
	public UIGrid grid;
	public UILabel mainLabel;
	public LoadingWheel loadingWheel;
	public GameObject uniformInfoButton;

	[Header("Card Prefabs")]
	public GameObject jerseyCardPrefab;
	public GameObject equipmentCardPrefab;
	public GameObject pantTogglePrefab;
	public GameObject boostCardPrefab;

	[Header("Detail Popups")]
	public GameObject jerseyPopup;

	//
	//	Delegates
	//
	public event Action<IEquipment> OnEquipmentClick;
	public event Action<IConsumable> OnBoostClick;
	public event Action<UniformData> OnUniformClick;

	//
	//	Internal data
	//
	GridItemType currentItem;
	/// <summary>
	/// Lazily filled cache with one cloned grid per category; ShowGrid deactivates all of them
	/// before activating the current one.
	/// </summary>
	Dictionary<GridItemType, GameObject> m_grids = new Dictionary<GridItemType, GameObject>();

	/// <summary>
	/// Card to center on once the grid is visible; the build and refresh passes set it, and
	/// ShowGrid clears it before each load.
	/// </summary>
	Transform equippedScrollTarget;

	/// <summary>
	/// Set for the whole load and refresh; ShowItemGrid and RefreshItemGrid return early while it
	/// is true.
	/// </summary>
	bool isLoadingGrid;

	// Unity Events
	void Awake() {
		foreach( GridTabButton gridButton in tabButtons ) {
			gridButton.button.OnTabClicked += OnTabClicked;
		}

		// The template stays inactive, and each clone is activated or deactivated separately.
		grid.gameObject.SetActive( false );
	}

	//
	//	Grid toggle functions
	//
	void DisableTabButtons() {
		foreach( GridTabButton gridButton in tabButtons ) {
			gridButton.button.SetEnabledState( false );
		}
	}

	void EnableTabButtons() {
		foreach( GridTabButton gridButton in tabButtons ) {
			gridButton.button.SetEnabledState( true );
		}
	}

	public void HideGrid() {
		// Fades the whole widget to transparent over 0.25 seconds; the grids and their cached
		// state are kept.
		DOTween.To( () => GetComponent<UIWidget>().alpha, ( alpha ) => {
			GetComponent<UIWidget>().alpha = alpha;
		}, 0.0f, 0.25f ).OnComplete( () => {

		});
	}

	public void ShowGrid() {
		// Alpha is forced to 0 first, so the fade always runs the full 0 to 1 range.
		GetComponent<UIWidget>().alpha = 0.0f;

		DOTween.To( () => GetComponent<UIWidget>().alpha, ( alpha ) => {
			GetComponent<UIWidget>().alpha = alpha;
		}, 1.0f, 0.25f ).OnComplete( () => {
			scroller.Scroll( 0.01f );
		});
	}

	public void ResetOnShow() {
		// Clears the loading flag and restores full alpha, so that ShowItemGrid does not return
		// early on its loading check.
		isLoadingGrid = false;
		GetComponent<UIWidget>().alpha = 1.0f;
	}

	//
	//	Add and populate a grid if none exists. Otherwise,
	//	toggle our list holding those item grids to display
	//	the appropriate grid.
	//
	public void ShowItemGrid( GridItemType itemType ) {
		if( isLoadingGrid )
			return;

		// StartCoroutine runs ShowGrid up to its first yield, so isLoadingGrid is already true
		// when this call returns. A second call in the same frame is then ignored.
		StartCoroutine( ShowGrid( itemType ) );
	}

	public void RefreshItemGrid() {
		if( isLoadingGrid )
			return;
			
		// Re-runs the refresh pass on the grid of the category shown last.
		StartCoroutine( RefreshGrid( m_grids[ currentItem ] ) );
	}

	//
	//	Required Coroutines
	//
	IEnumerator ShowGrid( GridItemType itemType ) {
		currentItem = itemType;
		// Set before the first yield, so a repeated ShowItemGrid in the same frame sees it.
		isLoadingGrid = true;

		SetTabButtonActive( itemType );
		SetMainLabel( itemType );
		ZoomIn( itemType );

		if( itemType == GridItemType.Jersey ) {
			uniformInfoButton.SetActive( ShouldShowUniformInfoButton() );
		}
		else {
			uniformInfoButton.SetActive( false );
		}

		// Checked before the grids are touched; the result only decides whether ShowLoader also
		// fades in the loading wheel.
		bool refreshing = GridNeedsRefresh( itemType );

		yield return null;

		DisableTabButtons();

		// Waits until the scroller has faded to transparent, and for the wheel if it is shown, so
		// building and repositioning happen out of sight.
		yield return ShowLoader( refreshing );

		scroller.ResetPosition();
		equippedScrollTarget = null;

		// Find our grid if we have one and make sure all
		// other grids are inactive.
		foreach( GameObject grid in m_grids.Values ) {
			grid.SetActive( false );
		}

		// Set up our new grid or toggle an existing one.
		if( !m_grids.ContainsKey( itemType ) ) {
			GameObject gridGO = NGUITools.AddChild( scroller.gameObject, grid.gameObject );
			gridGO.name = string.Format( "Grid - {0}", itemType.ToString() );
			gridGO.transform.position = grid.transform.position;
			m_grids.Add( itemType, gridGO );

			yield return BuildItemGrid( itemType, gridGO );
		}
		else {
			yield return RefreshGrid( m_grids[ itemType ] );
		}

		m_grids[ itemType ].SetActive( true );

		yield return HideLoader();

		if( equippedScrollTarget != null ) {
			// Runs after the scroller has faded back in, so the centering starts on a visible
			// grid.
			yield return RecenterOnTarget( equippedScrollTarget );
		}
		
		isLoadingGrid = false;
		EnableTabButtons();
	}

	void Redraw() {
		scroller.ResetPosition();
	}

	void SetMainLabel( GridItemType itemType ) {
		if( itemType == GridItemType.Bat ) {
			mainLabel.text = "Select Bat";
		}
		else if( itemType == GridItemType.Glove ) {
			mainLabel.text = "Select Gloves";
		}
		else if( itemType == GridItemType.Cleat ) {
			mainLabel.text = "Select Cleats";
		}
		else if( itemType == GridItemType.Jersey ) {
			mainLabel.text = "Select Uniform";
		}
		else if( itemType == GridItemType.Pants ) {
			mainLabel.text = "Select Pants";
		}
		else if( itemType == GridItemType.Arms ) {
			mainLabel.text = "Select Arm Gear";
		}
		else if( itemType == GridItemType.PassiveBoost ) {
			mainLabel.text = "Select Passive Boost";
		}
		else if( itemType == GridItemType.ActiveBoost ) {
			mainLabel.text = "Select Active Boost";
		}
	}

	void ZoomIn( GridItemType itemType ) {
		Player player = DatabaseManager.PlayerDb.GetPlayer( DatabaseManager.ActiveUser.PlayerUsed );

		if( itemType == GridItemType.Bat ) {
			PlayerModelOverlay.AnimateCameraPosition( player.ShouldBatLeft ? "BatL" : "BatR" );
		}
		else if( itemType == GridItemType.Glove ) {
			PlayerModelOverlay.AnimateCameraPosition( player.ShouldBatLeft ? "BatL" : "BatR" );
		}
		else if( itemType == GridItemType.Cleat ) {
			PlayerModelOverlay.AnimateCameraPosition( player.ShouldBatLeft ? "Cleats_Left" : "Cleats_Right" );
		}
		else if( itemType == GridItemType.Jersey ) {
			PlayerModelOverlay.AnimateCameraPosition( player.ShouldBatLeft ? "LeftCloseup" : "RightCloseup" );
		}
		else if( itemType == GridItemType.Pants ) {
			PlayerModelOverlay.AnimateCameraPosition( player.ShouldBatLeft ? "LeftCloseup" : "RightCloseup" );
		}
		else if( itemType == GridItemType.Arms ) {
			PlayerModelOverlay.AnimateCameraPosition( player.ShouldBatLeft ? "BatL" : "BatR" );
		}
		else {
			PlayerModelOverlay.AnimateCameraPosition( player.ShouldBatLeft ? "LeftCloseup" : "RightCloseup" );
		}
	}

	/// <summary>
	/// Returns true when no grid exists yet. Jersey, Pants and Arms grids report no change once
	/// built. Other grids count as changed when any ItemSelectCard child reports CardHasChanged.
	/// Boost grids hold ConsumableSelectCard children, so once built they return false here.
	/// </summary>
	bool GridNeedsRefresh( GridItemType itemType ) {
		if( !m_grids.ContainsKey( itemType ) )
			return true;

		if( itemType == GridItemType.Jersey ||
			itemType == GridItemType.Pants ||
			itemType == GridItemType.Arms ) {

			return false;
		}

		bool changed = false;

		// Determine if the grid has any cards that should be changed.
		foreach( Transform t in m_grids[ itemType ].transform ) {
			if( t.GetComponent<ItemSelectCard>() != null && t.GetComponent<ItemSelectCard>().CardHasChanged() ) {
				changed = true;
			}
		}

		return changed;
	}

	IEnumerator RebuildJerseyGrid( GameObject gridObj ) {
		scroller.ResetPosition();

		List<Transform> oldJerseyCards = new List<Transform>();

		// Children are gathered into a list before any Destroy call, so the destroy loop does not
		// walk the hierarchy it is changing.
		foreach( Transform jerseyCard in gridObj.transform ) {
			oldJerseyCards.Add( jerseyCard );
		}

		foreach( Transform jerseyCard in oldJerseyCards ) {
			Destroy( jerseyCard.gameObject );
		}

		// Activated before rebuilding so that the new cards are created under an active grid.
		gridObj.SetActive( true );

		yield return BuildJerseyGrid( gridObj );

		yield return null;
	}

	/// <summary>
	/// Re-syncs existing cards with the user's current state. A grid whose first child is a
	/// JerseyCard is torn down and rebuilt. Every other grid has each card refresh itself, and the
	/// card the user has equipped can become the scroll target.
	/// </summary>
	IEnumerator RefreshGrid( GameObject gridObj ) {
		isLoadingGrid = true;

		DisableTabButtons();

		// Zero-based child index. It is incremented after the checks, so a target is set from the
		// fifth child onward.
		int counter = 0;

		// A refresh is required every time to update the
		// cards within it due to possible use state changes.
		// If any cards require desaturation, we need to make
		// sure they're actually changed.
		Transform firstChild = gridObj.transform.childCount > 0 ? gridObj.transform.GetChild( 0 ) : null;

		// Special case for uniforms to repopulate any newly
		// unlocked uniforms.
		if( firstChild != null && firstChild.GetComponent<JerseyCard>() != null ) {
			// Show or hide the uniform button.
			uniformInfoButton.SetActive( ShouldShowUniformInfoButton() );

			yield return RebuildJerseyGrid( gridObj );
		}
		else {
			uniformInfoButton.SetActive( false );

			// Each child is checked in order for an ItemSelectCard, then a PantToggle, then a
			// ConsumableSelectCard. The first match decides how the child is refreshed.
			foreach( Transform t in gridObj.transform ) {
				if( t.GetComponent<ItemSelectCard>() != null ) {
					if( t.GetComponent<ItemSelectCard>().Refresh() ) {
					}

					IEquipment equip = t.GetComponent<ItemSelectCard>().Equipment;

					if( DatabaseManager.ActiveUser.IsUsingEquipment( equip ) ) {
						if( counter > 3 ) {		// 3 because we have 3 per row.
							equippedScrollTarget = t;
						}
					}
				}
				else if( t.GetComponent<PantToggle>() != null ) {
					t.GetComponent<PantToggle>().Refresh();
				}
				else if( t.GetComponent<ConsumableSelectCard>() != null ) {
					t.GetComponent<ConsumableSelectCard>().Refresh();

					IConsumable consumable = t.GetComponent<ConsumableSelectCard>().Item;

					if( DatabaseManager.ActiveUser.IsUsingConsumable( consumable ) ) {
						if( counter > 3 ) {		// 3 because we have 3 per row.
							equippedScrollTarget = t;
						}
					}
				}

				counter++;
			}
		}

		yield return null;

		isLoadingGrid = false;

		EnableTabButtons();
	}

	/// <summary>
	/// Sends each category to its builder. Arms matches no builder, so its grid stays empty, and
	/// any other value creates no cards.
	/// </summary>
	IEnumerator BuildItemGrid( GridItemType itemType, GameObject gridObj ) {
		if( itemType == GridItemType.Bat ) {
			yield return BuildEquipmentGrid( EquipmentStore.eEquipmentType.Bat, gridObj );
		}
		else if( itemType == GridItemType.Glove ) {
			yield return BuildEquipmentGrid( EquipmentStore.eEquipmentType.Glove, gridObj );
		}
		else if( itemType == GridItemType.Cleat ) {
			yield return BuildEquipmentGrid( EquipmentStore.eEquipmentType.Cleat, gridObj );
		}
		else if( itemType == GridItemType.Jersey ) {
			yield return BuildJerseyGrid( gridObj );
		}
		else if( itemType == GridItemType.Pants ) {
			yield return BuildPantGrid( gridObj );
		}
		else if( itemType == GridItemType.Arms ) {
		}
		else if( itemType == GridItemType.PassiveBoost ) {
			yield return BuildBoostGrid( gridObj, true );
		}
		else if( itemType == GridItemType.ActiveBoost ) {
			yield return BuildBoostGrid( gridObj, false );
		}

		yield return null;
	}

	/// <summary>
	/// Passive boosts come from GetPassives and active ones from GetActives. A null list leaves the
	/// grid empty.
	/// </summary>
	IEnumerator BuildBoostGrid( GameObject gridObj, bool passive ) {
		List<IConsumable> boosts = passive ? DatabaseManager.ConsumableDb.GetPassives() : DatabaseManager.ConsumableDb.GetActives();

		if( boosts == null )
			yield break;

		List<IConsumable> saleItems = new List<IConsumable>();

		// Find sale items.
		for( int j = 0; j < boosts.Count; j++ ) {
			if( boosts[ j ].IsOnSale ) {
				saleItems.Add( boosts[ j ] );
			}
		}

		// Pull sale items to the top.
		for( int j = 0; j < saleItems.Count; j++ ) {
			boosts.Remove( saleItems[ j ] );
			boosts.Insert( 0, saleItems[ j ] );
		}

		int counter = 0;

		foreach( IConsumable boost in boosts ){
			scroller.ResetPosition();

			GameObject itemGO = NGUITools.AddChild( gridObj, boostCardPrefab );
			itemGO.name = string.Format( "boost card - {0}", boost.Name );
			ConsumableSelectCard boostItem = itemGO.GetComponent<ConsumableSelectCard>();
			boostItem.ShowItem( boost );
			boostItem.OnCardClick += HandleBoostItemClick;

			// Incremented before the check, so the first card is 1. A value above 3 means the
			// equipped boost sits below the first row of three.
			counter++;

			// Determine if the equipped item should be scrolled
			// to on grid showing.
			if( DatabaseManager.ActiveUser.IsUsingConsumable( boost ) ) {
				if( counter > 3 ) {		// 3 because we have 3 per row.
					equippedScrollTarget = itemGO.transform;
				}
			}

			// One card is created per frame, which spreads the instantiation cost over several
			// frames.
			yield return null;
		}

		// Row height is the first card's widget height plus 20 units of spacing. Reposition then
		// lays the cards out with that height.
		gridObj.GetComponent<UIGrid>().cellHeight = gridObj.transform.GetChild( 0 ).GetComponent<UIWidget>().height + 20.0f;
		gridObj.GetComponent<UIGrid>().Reposition();

		scroller.ResetPosition();

		yield return null;
	}

	/// <summary>
	/// Adds one toggle for full pants and one for half pants. Both report clicks to
	/// HandlePantToggleClick, which applies the style and refreshes the grid.
	/// </summary>
	IEnumerator BuildPantGrid( GameObject gridObj ) {
		scroller.ResetPosition();
		
		GameObject pantFullGO = NGUITools.AddChild( gridObj, pantTogglePrefab );
		PantToggle fullToggle = pantFullGO.GetComponent<PantToggle>();
		fullToggle.SetPantStyle( UniformData.PantStyle.Full, false );
		fullToggle.OnToggleClick += HandlePantToggleClick;

		GameObject pantHalfGO = NGUITools.AddChild( gridObj, pantTogglePrefab );
		PantToggle halfToggle = pantHalfGO.GetComponent<PantToggle>();
		halfToggle.SetPantStyle( UniformData.PantStyle.Half, false );
		halfToggle.OnToggleClick += HandlePantToggleClick;

		yield return null;

		gridObj.GetComponent<UIGrid>().Reposition();

		scroller.ResetPosition();		
	}

	/// <summary>
	/// Creates one JerseyCard for each uniform available to the active player, in the order
	/// UniformDataManager returns them.
	/// </summary>
	IEnumerator BuildJerseyGrid( GameObject gridObj ) {
		Player currentPlayer = DatabaseManager.PlayerDb.GetPlayer( DatabaseManager.ActiveUser.PlayerUsed );
		List<UniformData> uniforms = UniformDataManager.Instance.GetAvailableUniformsForPlayer( currentPlayer );

		foreach( UniformData uniform in uniforms ) {
			GameObject jerseyObj = NGUITools.AddChild( gridObj, jerseyCardPrefab );
			jerseyObj.GetComponent<JerseyCard>().SetUniformData( uniform, false );
			jerseyObj.GetComponent<JerseyCard>().OnUniformClick += HandleUniformClick;
		}
		
		// Row height is the first card's height plus 20 units, as in the other builders.
		gridObj.GetComponent<UIGrid>().cellHeight = gridObj.transform.GetChild( 0 ).GetComponent<UIWidget>().height + 20.0f;
		gridObj.GetComponent<UIGrid>().Reposition();

		scroller.ResetPosition();

		yield return null;

		// This fixes an issue with the third card._
		// So far this is the the only class that needs a call at the end._
		gridObj.GetComponent<UIGrid>().Reposition();
		scroller.ResetPosition();
	}

 	/// <summary>
 	/// Lists every item of one equipment type. Sale items the user does not own move to the top,
 	/// and promo-only items are hidden unless the user owns them or holds a matching shard.
 	/// </summary>
 	IEnumerator BuildEquipmentGrid( EquipmentStore.eEquipmentType equipmentType, GameObject gridObj ) {
		ShardData.ShardType shardType = ShardManager.EquipmentToShardTypeConversion( equipmentType );
		List<IEquipment> itemsInCategory = DatabaseManager.EquipmentDb.GetAllEquipmentByType( equipmentType );
		List<IEquipment> saleItems = new List<IEquipment>();
		List<IEquipment> itemsToRemove = new List<IEquipment>();
		
		// Find sale items.
		for( int j = 0; j < itemsInCategory.Count; j++ ) {
			if( itemsInCategory[ j ].IsOnSale && !DatabaseManager.ActiveUser.OwnsEquipment( itemsInCategory[ j ] ) ) {
				saleItems.Add( itemsInCategory[ j ] );
			}

			// Find promo items to hide from grid.
			if( itemsInCategory[ j ].PromoOnly && !DatabaseManager.ActiveUser.OwnsEquipment( itemsInCategory[ j ] ) && ShardManager.Instance.GetShardByTypeAndId( shardType, itemsInCategory[ j ].Id ) == null ) {
				itemsToRemove.Add( itemsInCategory[ j ] );
			}
		}

		// Pull sale items to the top.
		for( int j = 0; j < saleItems.Count; j++ ) {
			itemsInCategory.Remove( saleItems[ j ] );
			itemsInCategory.Insert( 0, saleItems[ j ] );
		}
		
		// Remove promo items.
		for( int j = 0; j < itemsToRemove.Count; j++ ) {
			itemsInCategory.Remove( itemsToRemove[ j ] );
		}

		int cardsPerRow = 3;
		int counter = 0;
		int rowCounter = 0;
		// Row count rounds up. Example: 7 items give 7 / 3 = 2, and the remainder 1 adds a third
		// row.
		int totalRows = itemsInCategory.Count / cardsPerRow;

		if( itemsInCategory.Count % cardsPerRow > 0 ) {
			totalRows++;
		}

		foreach( IEquipment eq in itemsInCategory ) {
			scroller.ResetPosition();

			GameObject itemGO = NGUITools.AddChild( gridObj, equipmentCardPrefab );
			itemGO.name = string.Format( "{0} card - {1}", equipmentType.ToString(), eq.Name );
			ItemSelectCard itemCard = itemGO.GetComponent<ItemSelectCard>();
			itemCard.BuildCard( eq );
			itemCard.OnItemClick += HandleEquipmentItemClick;

			counter++;

			// Becomes true on cards 1, 4, 7 and so on, so rowCounter holds the 1-based row of the
			// current card.
			if( counter % cardsPerRow == 1 ) {
				rowCounter++;
			}

			// Determine if the equipped item should be scrolled
			// to on grid showing.
			if( DatabaseManager.ActiveUser.IsUsingEquipment( eq ) ) {
				// An equipped item in the first row needs no scrolling, so the target is cleared.
				// From row 2 on, it becomes the scroll target.
				if( rowCounter > 1 ) {
					equippedScrollTarget = itemGO.transform;
				}
				else {
					equippedScrollTarget = null;
				}
			}

			yield return null;
		}
		
		gridObj.GetComponent<UIGrid>().cellHeight = gridObj.transform.GetChild( 0 ).GetComponent<UIWidget>().height + 20.0f;
		gridObj.GetComponent<UIGrid>().Reposition();

		// The scroll position is reset only when there is no target, so centering on the equipped
		// card starts from the current position.
		if( equippedScrollTarget == null ) {
			scroller.ResetPosition();
		}

		yield return null;
	}

	/// <summary>
	/// Waits three frames, then centers the scroll view on the target card.
	/// </summary>
	IEnumerator RecenterOnTarget( Transform t ) {
		yield return null;
		yield return null;
		yield return null;

		// UICenterOnChild is enabled only for this one move. The onFinished callback disables it
		// and removes itself, so later drags are not snapped to a child.
		scroller.GetComponent<UICenterOnChild>().enabled = true;
		scroller.GetComponent<UICenterOnChild>().onFinished = delegate( ) {
			scroller.GetComponent<UICenterOnChild>().enabled = false;
			scroller.GetComponent<UICenterOnChild>().onFinished = null;
		};
		scroller.GetComponent<UICenterOnChild>().CenterOn( t, false );
	}

	/// <summary>
	/// The scroller always fades out first. When showLoader is true, the wheel then fades in, and
	/// the coroutine polls a flag each frame until that tween's OnComplete clears it.
	/// </summary>
	IEnumerator ShowLoader( bool showLoader = false ) {
		yield return FadeScroller( 0.0f, 0.25f );

		// Only show the loader if needed.
		if( showLoader ) {
			bool fading = true;

			DOTween.To( () => loadingWheel.GetComponent<UIWidget>().alpha, ( alpha ) => {
				loadingWheel.GetComponent<UIWidget>().alpha = alpha;
			}, 1.0f, 0.25f ).OnComplete( () => {
				fading = false;
			});

			while( fading ) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// The wheel fade-out is skipped when its alpha is already 0, as it is after a load without the
	/// loader. The scroller then fades back in.
	/// </summary>
	IEnumerator HideLoader() {
		// Only hide the loader if already showing.
		if( loadingWheel.GetComponent<UIWidget>().alpha > 0.0f ) {
			bool fading = true;

			DOTween.To( () => loadingWheel.GetComponent<UIWidget>().alpha, ( alpha ) => {
				loadingWheel.GetComponent<UIWidget>().alpha = alpha;
			}, 0.0f, 0.25f ).OnComplete( () => {
				fading = false;
			});
			
			while( fading ) {
				yield return null;
			}
		}

		yield return FadeScroller( 1.0f, 0.25f );
	}

	/// <summary>
	/// Tweens the scroller panel's alpha to destAlpha and yields each frame until the tween
	/// completes.
	/// </summary>
	IEnumerator FadeScroller( float destAlpha, float duration = 0.25f ) {
		// Kills tweens that use the scroller as target or id, without completing them, before the
		// new fade starts.
		DOTween.Kill( scroller, false );

		bool fading = true;

		DOTween.To( () => scroller.GetComponent<UIPanel>().alpha, ( alpha ) => {
			scroller.GetComponent<UIPanel>().alpha = alpha;
		}, destAlpha, duration ).OnComplete( () => {
			fading = false;
		});

		while( fading ) {
			yield return null;
		}
	}

	//
	//	Handlers
	//
	void HandlePantToggleClick( UniformData.PantStyle pantStyle ) {
		// Applies the chosen pant style to the player model, then refreshes the current grid so
		// the toggles redraw. The refresh is skipped while a load is running.
		PlayerModelOverlay.SetPantStyle( pantStyle );

		RefreshItemGrid();
	}

	void HandleUniformClick( UniformData uniform ) {
		Debug.Log( uniform.name );

		if( OnUniformClick != null )
			OnUniformClick( uniform );
	}

	void HandleEquipmentItemClick( IEquipment item ) {
		if( OnEquipmentClick != null )
			OnEquipmentClick( item );
	}

	void HandleBoostItemClick( IConsumable item ) {
		if( OnBoostClick != null )
			OnBoostClick( item );
	}

	/// <summary>
	/// Boost categories show the boost navigation and hide the gear navigation, and gear categories
	/// do the reverse. Each tab is then marked active when its type matches the shown category.
	/// </summary>
	void SetTabButtonActive( GridItemType itemType ) {
		bool boostMode = itemType == GridItemType.PassiveBoost || itemType == GridItemType.ActiveBoost;

		boostNavigation.gameObject.SetActive( boostMode );
		gearNavigation.gameObject.SetActive( !boostMode );

		// Only show the active button if needed.
		if( boostMode ) {
			// In boost mode the Active Boost tab is visible only when the user has unlocked active
			// consumables.
			GridTabButton gb = tabButtons.FirstOrDefault( tab => tab.itemType == GridItemType.ActiveBoost );

			if( gb != null ) {
				gb.button.gameObject.SetActive( DatabaseManager.ActiveUser.ActiveConsumablesUnlocked );
			}
		}
		
		// Toggle all buttons.
		foreach( GridTabButton gridButton in tabButtons ) {
			gridButton.button.SetActiveState( gridButton.itemType == itemType );
		}
	}

	GridItemType GetItemTypeFromButton( TabButton button ) {
		foreach( GridTabButton gridButton in tabButtons ) {
			if( gridButton.button == button )
				return gridButton.itemType;
		}

		// Fallback for a button that matches no entry in tabButtons.
		return GridItemType.Bat;
	}

	//
	//	Tab Button Delegates
	//
	void OnTabClicked( TabButton button ) {
		GridItemType itemType =	GetItemTypeFromButton( button );
		
		// Tutorial Check.
		if( !TutorialCheck( itemType ) )
			return;

		// The tutorial has not taken us away. Proceed as normal.
		ShowItemGrid( itemType );
	}

	// Returns if the clicked button is allowed at this point in the tutorial.
	bool TutorialCheck( GridItemType clickedType ) {
		// Relies on the numeric order of eTutorialState. Any tutorial state before
		// Upgrade_Ghost_Peek_Button blocks tab switching and repeats the last tutorial message.
		if( OnboardingFlowManager.Instance.IsInTutorialMode && ( int )( OnboardingFlowManager.Instance.TutorialState ) < ( int )( OnboardingFlowManager.eTutorialState.Upgrade_Ghost_Peek_Button ) ) {
			OnboardingFlowManager.Instance.FireLastMessage();

			return false;
		}

		return true;
	}

	bool ShouldShowUniformInfoButton() {
		Player player = DatabaseManager.PlayerDb.GetPlayer( DatabaseManager.ActiveUser.PlayerUsed );
		// The info button appears only for players with at least one alternate team.
		return player.AlternateTeams != null && player.AlternateTeams.Count > 0;
	}

	//
	//	Handlers
	//
	public void ShowUniformInfo() {
		Player player = DatabaseManager.PlayerDb.GetPlayer( DatabaseManager.ActiveUser.PlayerUsed );
		string infoString = string.Format( "{0} played for", player.Name );

		// The player's own team comes first, followed by each alternate team looked up by id.
		List<Team> teamList = new List<Team>() { player.Team };

		foreach( int teamId in player.AlternateTeams ) {
			teamList.Add( DatabaseManager.PlayerDb.TeamStore.GetTeamById( teamId ) );
		}

		for( int i = 0; i < teamList.Count; i++ ) {
			// We're not at the end of the list, add just add the
			// string and move on.
			if( i < teamList.Count - 1 ) {
				infoString = string.Format( "{0} the {1}," ,infoString, teamList[ i ].Name );
			}
			// At the end; add an 'and' at the beginning and remove any
			// comma present from the previous string.
			else {
				// Drops the trailing comma added by the previous step. Example with teams T, A and
				// B: "N played for the T, the A," becomes "N played for the T, the A and the B".
				infoString = infoString.Substring( 0, infoString.Length - 1 );
				infoString = string.Format( "{0} and the {1}" ,infoString, teamList[ i ].Name );
			}
		}
		
		if( player.IsClassic ) {
			infoString = string.Format( "{0} in his career.", infoString );
		}
		else {
			// Non-classic players get a year: LTOYear for LTO players and AllStarGame for the
			// rest.
			infoString = string.Format( "{0} in {1}.", infoString, ( player.IsLTO ? player.LTOYear : player.AllStarGame ) );
		}

		ModalPopup popup = PopupFactory.CreateModalPopup( infoString, "Alternate Uniforms", PopupButtons.OK );

		popup.GetResult( ( result ) => {
			popup.Close();
		} );
	}
}
