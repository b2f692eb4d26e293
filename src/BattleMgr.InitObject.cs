/*
 * Builds the battle scene once and prepares everything that later steps replay rather than create
 * again. It first caches layers, UI references and the player and enemy characters with their
 * summons, pets and guardians. It then fills fixed pools of monsters, HP bars, drop popups and
 * damage texts, builds reusable gold-drop tweens and wires the skill-preset and skill buttons from
 * the trfRB children. It ends by building six paused, non-auto-killed DOTween sequences: stage
 * start, death retry, stage change, area change, dungeon entry and dungeon wave change. These
 * sequences share doNotInterupt, bClear, BgAndCameraChange, iWave and iStageTimeLeft. The last
 * step decrements iLoading.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------
// BattleMgr 클래스.
//--------------------------------------------------
public partial class BattleMgr : SerializedMonoBehaviour {
	//--------------------------------------------------
	// 멤버 메서드.
	//--------------------------------------------------
	void InitObject() {
		// 초기 레이어를 지정한다.
		iLayerBg = LayerMask.NameToLayer( "BG" );
		// LayerMask.NameToLayer returns -1 when a layer name is not defined in the project, so
		// these fields depend on the BG, Character and Effect layers existing.
		iLayerChar = LayerMask.NameToLayer( "Character" );
		iLayerEffect = LayerMask.NameToLayer( "Effect" );


		// Canvas UI를 가져온다.
		Transform trfCanvasUi = canvasUI.transform;
		

		//--------------------
		// 카메라.
		//--------------------
		trfChar = ivChar.transform;
		// The camera controller follows the player character's transform from the start, before
		// any sequence turns tracing on or off.
		IVCameraController.SSetTarget( trfChar );


		//--------------------
		// UI.
		//--------------------
		// BG UI.
		imgBattleCover = trfCanvasUi.Find( "cover" ).GetComponent < Image >();

		// HP바.
		trfHpBars = trfCanvasUi.Find( "HpBars" ).GetComponent < RectTransform >();
		hpBarChar = trfHpBars.GetChild( 0 ).GetComponent < HpBar >();

		// 데미지 텍스트.
		trfDamages = trfCanvasUi.Find( "Damages" ).GetComponent < RectTransform >();
		trfCharDamages = trfCanvasUi.Find( "CharDamages" ).GetComponent < RectTransform >();

		// 말풍선.
		trfTxts = trfCanvasUi.Find( "Txts" ).GetComponent < RectTransform >();
		// The first child of Txts is taken as the speech box. Transform.Find returns null for a
		// missing name, so any renamed UI node here throws a NullReferenceException during init.
		talkBox = trfTxts.GetChild( 0 ).GetComponent < TalkBox >();

		// HP바에 카메라 및 타겟 트랜스폼을 넘긴다.
		hpBarChar.SetCameraTarget( camMain, camUI, trfHpBars, ivChar.transform, F_AddYCharHp );
		talkBox.SetCameraTarget( camMain, camUI, trfTxts, ivChar.transform, 2 );
		levelUpEffect.SetCameraTarget( camMain, camUI, trfTxts, ivChar.transform, 4 );


		//--------------------
		// 캐릭터.
		//--------------------
		ivChar.Init();
		// SetComponent links the character to this manager and to the bar resolved above, so the
		// bar lookup must come before this call.
		ivChar.SetComponent( this, hpBarChar );
		ivChar.SetFriendly( true );
		ivChar.SetClassIndex( CreatureBase.eCreatureClass.character );


		//--------------------
		// 소환수.
		//--------------------
		for ( int i = 0; i < ivsummons.Length; ++i ) {
			ivsummons[ i ].SetInit( this );
		}


		//--------------------
		// 펫.
		//--------------------
		for ( int i = 0; i < ivPets.Length; ++i ) {
			// Pets are initialized and then immediately switched off with OffPet. They only appear
			// when a sequence's final step calls Summon on them.
			ivPets[ i ].Init();


			//--------------------
			// IVMonster에서 초기 카메라 및 타겟 설정.
			//--------------------
			ivPets[ i ].OffPet();
		}

		// The guardian follows the same pattern as pets: initialized, hidden, and later brought in
		// by Summon at the end of each sequence.
		ivGuardian.Init();
		ivGuardian.OffGuardian();


		//--------------------
		// 캐릭터 적.
		//--------------------
		trfCharEnemy = ivCharEnemy.transform;
		// The enemy character mirrors the player setup, but it uses HpBars child 1, is flagged not
		// friendly and gets the charEnemy class.
		hpBarCharEnemy = trfHpBars.GetChild( 1 ).GetComponent < HpBar >();
		hpBarCharEnemy.SetCameraTarget( camMain, camUI, trfHpBars, ivCharEnemy.transform, F_AddYCharHp );
		ivCharEnemy.Init();
		ivCharEnemy.SetComponent( this, hpBarCharEnemy );
		ivCharEnemy.SetFriendly( false );
		ivCharEnemy.SetClassIndex( CreatureBase.eCreatureClass.charEnemy );


		//--------------------
		// 소환수 적.
		//--------------------
		for ( int i = 0; i < ivsummons.Length; ++i ) {
			ivsummonsEnemy[ i ].SetInit( this );
		}


		//--------------------
		// 펫 적.
		//--------------------
		for ( int i = 0; i < ivPetsEnemy.Length; ++i ) {
			ivPetsEnemy[ i ].Init();


			//--------------------
			// IVMonster에서 초기 카메라 및 타겟 설정.
			//--------------------
			ivPetsEnemy[ i ].OffPet();
		}

		ivGuardianEnemy.Init();
		ivGuardianEnemy.OffGuardian();


		//--------------------
		// 몬스터.
		//--------------------
		hpBarEnemies = new HpBar[ I_ObjMonCnt ];
		goMonsters = new GameObject[ I_ObjMonCnt ];
		trfMonsters = new Transform[ I_ObjMonCnt ];
		ivMonsters = new IVMonster[ I_ObjMonCnt ];

		// 몬스터 객체를 생성해준다.
		int normalMonsterCnt = 100;
		int eliteMonsterCnt = normalMonsterCnt + 6;
		int bossMonsterCnt = normalMonsterCnt + 6 + 1;
		for ( int i = 0; i < I_ObjMonCnt; ++i ) {
			// 몬스터 객체를 생성한다.
			goMonsters[ i ] = Instantiate( prfEnemy, trfEnemies );
			goMonsters[ i ].name = FormatString.CombineAllString( "enemy", i.ToString() );
			trfMonsters[ i ] = goMonsters[ i ].transform;
			ivMonsters[ i ] = goMonsters[ i ].GetComponent < IVMonster >();


			//--------------------
			// HP바 객체를 생성한다.
			//--------------------
			GameObject goHpbar = Instantiate( prfHpEnemy, trfHpBars );
			// The bar's local scale is forced to one after parenting, so the bar is not left with
			// whatever scale the prefab stored.
			goHpbar.transform.localScale = Vector3.one;
			goHpbar.name = FormatString.CombineAllString( "hpbar", i.ToString() );
			hpBarEnemies[ i ] = goHpbar.GetComponent < HpBar >();


			//--------------------
			// IVMonster에 초기 세팅한다.
			//--------------------
			ivMonsters[ i ].Init();
			ivMonsters[ i ].SetComponent( this, hpBarEnemies[ i ] );
			if ( i < normalMonsterCnt ) {
				//--------------------
				// IVMonster에서 초기 카메라 및 타겟 설정.
				//--------------------
				hpBarEnemies[ i ].SetCameraTarget( camMain, camUI, trfHpBars, trfMonsters[ i ], F_AddYNormalHp );
				// The pool index i is passed along with the class, so each monster knows its slot
				// within the band.
				ivMonsters[ i ].SetClassIndex( CreatureBase.eCreatureClass.normal, i );
			} else if ( i < eliteMonsterCnt ) {
				//--------------------
				// IVMonster에서 초기 카메라 및 타겟 설정.
				//--------------------
				hpBarEnemies[ i ].SetCameraTarget( camMain, camUI, trfHpBars, trfMonsters[ i ], F_AddYEliteHp );
				ivMonsters[ i ].SetClassIndex( CreatureBase.eCreatureClass.elite, i );
			} else if ( i < bossMonsterCnt ) {
				//--------------------
				// IVMonster에서 초기 카메라 및 타겟 설정.
				//--------------------
				hpBarEnemies[ i ].SetCameraTarget( camMain, camUI, trfHpBars, trfMonsters[ i ], 5.5f );
				ivMonsters[ i ].SetClassIndex( CreatureBase.eCreatureClass.boss, i );
			} else {
				//--------------------
				// IVMonster에서 초기 카메라 및 타겟 설정.
				//--------------------
				hpBarEnemies[ i ].SetCameraTarget( camMain, camUI, trfHpBars, trfMonsters[ i ], 7 );
				ivMonsters[ i ].SetClassIndex( CreatureBase.eCreatureClass.bigboss, i );
			}


			// Every pooled monster and its bar start inactive and are only activated by the summon
			// routines.
			goMonsters[ i ].SetActive( false );
			hpBarEnemies[ i ].gameObject.SetActive( false );
		}

		
		//--------------------
		// 레벨업.
		//--------------------
		trfLvUpChar = ptcLvUpChar.GetComponent < Transform >();


		//--------------------
		// 골드획득.
		//--------------------
		trfGoldDrops = new Transform[ ptcGoldDrops.Length ];
		twcGoldDropMoves = new TweenerCore < Vector3, Vector3, VectorOptions >[ ptcGoldDrops.Length ];
		twcGoldDropScales = new TweenerCore < Vector3, Vector3, VectorOptions >[ ptcGoldDrops.Length ];
		for ( int i = 0; i < ptcGoldDrops.Length; ++i ) {
			// idx copies the loop variable because a C# for-loop variable is shared by all
			// closures. Without this copy, every OnComplete would use the final value of i and
			// index past the array.
			int idx = i;
			trfGoldDrops[ i ] = ptcGoldDrops[ i ].GetComponent < Transform >();
			// The move tween is built once, paused and kept alive with SetAutoKill(false), so it
			// can be restarted for every drop. Its end point is the character position at the time
			// of this call. On completion it stops the particle and hides it.
			twcGoldDropMoves[ i ] = trfGoldDrops[ i ].DOMove( trfChar.position, .3f ).SetEase( Ease.InQuad ).OnComplete( () => { ptcGoldDrops[ idx ].Stop(); trfGoldDrops[ idx ].gameObject.SetActive( false ); } ).SetAutoKill( false ).Pause();
			// A parallel 0.25 s scale tween shrinks the drop toward Global.V3_001. It is also
			// paused and reusable, and it finishes slightly before the 0.3 s move.
			twcGoldDropScales[ i ] = trfGoldDrops[ i ].DOScale( Global.V3_001, .25f ).SetEase( Ease.InQuad ).SetAutoKill( false ).Pause();
		}

		
		//--------------------
		// 스킬.
		//--------------------
		foreach ( KeyValuePair < int, IVSkill > kv in dicIvSkill ) {
			// Both the player and enemy skill dictionaries are initialized against this manager,
			// in dictionary enumeration order.
			kv.Value.Init( this );
		}
		foreach ( KeyValuePair < int, IVSkill > kv in dicIvSkillEnemy ) {
			kv.Value.Init( this );
		}

		//--------------------
		// 드랍아이템 팝업 풀링.
		//--------------------
		dropItemPool = new DropItemObject[ dropItemPoolCount ];
		// A fixed number of drop-item popups is created up front under trfDropItem and left
		// inactive for reuse.
		for ( int i = 0; i < dropItemPoolCount; ++i ) {
			dropItemPool[ i ] = Instantiate( prfDropItem, trfDropItem );
			dropItemPool[ i ].gameObject.SetActive( false );
		}


		//--------------------
		// 스킬버튼.
		//--------------------
		int skillPresetCount = DataHandler.PlayData.skillPresets.Length;
		int skillCount = DataHandler.PlayData.skillPresets[ 0 ].Length;
		btnSkillPresets = new ButtonIV[ skillPresetCount ];
		btnSkills = new Button[ skillCount ];
		goSkillEmptys = new GameObject[ skillCount ];
		imgSkills = new Image[ skillCount ];
		imgSkillBg = new Image[ skillCount ];
		imgSkillCovers = new Image[ skillCount ];
		txtSkills = new TextMeshProUGUI[ skillCount ];
		iSkillIds = new int[ skillCount ];
		fSkillTimes = new float[ skillCount ];
		fSkillTicks = new float[ skillCount ];
		dicSkillIndex = new Dictionary < int, int >();

		// Enemy skill ticks and their index map are sized with the player's slot count.
		fSkillEnemyTicks = new float[ skillCount ];
		dicSkillEnemyIndex = new Dictionary < int, int >();

		// trfRB의 자식의 개수만큼 반복한다.
		int length = trfRB.childCount;
		for ( int i = 0; i < length; ++i ) {
			// idx starts equal to i and is shifted down by skillPresetCount only in the skill
			// branch, turning a sibling index into a skill slot index.
			int idx = i;
			// i가 스킬프리셋보다 작다면
			if ( i < skillPresetCount ) {
				// 스킬프리셋 버튼으로 지정한다.
				btnSkillPresets[ idx ] = trfRB.GetChild( i ).GetComponent < ButtonIV >();
			} else {// i가 스킬프리셋보다 크다면
				// i에서 스킬프리셋 개수만큼 빼준다.
				idx -= skillPresetCount;

				// i(idx)가 스킬개수보다 작다면
				if ( idx < skillCount ) {
					// 스킬 버튼으로 지정한다.
					btnSkills[ idx ] = trfRB.GetChild( i ).GetComponent < Button >();
					// Each skill button must contain children named ic, icon, bg, cover and
					// txtSec. A missing one causes Find to return null and the following access to
					// throw.
					goSkillEmptys[ idx ] = btnSkills[ idx ].transform.Find( "ic" ).gameObject;
					imgSkills[ idx ] = btnSkills[ idx ].transform.Find( "icon" ).GetComponent < Image >();
					imgSkillBg[ idx ] = btnSkills[ idx ].transform.Find( "bg" ).GetComponent < Image >();
					imgSkillCovers[ idx ] = btnSkills[ idx ].transform.Find( "cover" ).GetComponent < Image >();
					txtSkills[ idx ] = btnSkills[ idx ].transform.Find( "txtSec" ).GetComponent < TextMeshProUGUI >();


					// 버튼을 비활성화 한다.
					btnSkills[ idx ].interactable = false;
				} else {// i가 스킬 개수보다 크면
					// 루프를 탈출한다.
					break;
				}
			}
		}

		// 스킬 프리셋을 설정한다.
		SetSkillPreset();

		//--------------------
		// 자동버튼 초기화.
		//--------------------
		imgBtnAuto = trfRB.Find( "btnAuto" ).GetComponent < Image >();
		goAuto = imgBtnAuto.transform.GetChild( 0 ).gameObject;
		// The sprite and the child indicator both follow bAutoSkill's current value, so the button
		// reflects the saved state immediately.
		if ( bAutoSkill ) {
			imgBtnAuto.sprite = sprAuto;
			goAuto.SetActive( true );
		} else {
			imgBtnAuto.sprite = sprAutoOff;
			goAuto.SetActive( false );
		}


		//--------------------
		// 전투정보.
		//--------------------
		txtBattleStage = trfStageInfo.Find( "txtStage" ).GetComponent < TextMeshProUGUI >();
		txtBattleTime = trfStageInfo.Find( "txtTime" ).GetComponent < TextMeshProUGUI >();
		btnBattleRetry = trfStageInfo.Find( "btnRetry" ).GetComponent < Button >();
		imgBattleRetry = btnBattleRetry.GetComponent < Image >();

		Transform trfWaveBar = trfStageInfo.Find( "WaveBar" );
		imgBattleWave = trfWaveBar.Find( "WaveBarFill" ).GetComponent < Image >();
		imgWaveBoss = trfWaveBar.Find( "WaveBoss" ).GetComponent < Image >();
		goWaveBossArrow = trfWaveBar.Find( "BossArrow" ).gameObject;

		// The boss icon pulses on a 1 s cycle: 0.12 s up to 1.08 scale, 0.12 s back to 1, then a
		// 0.76 s pause, looping forever. SetUpdate(true) makes it run independently of
		// Time.timeScale. The sequence is only held in a local variable and is started right away.
		Sequence scaleUpScaleDown = DOTween.Sequence().SetAutoKill( false ).SetUpdate( true )
			.Append( imgWaveBoss.GetComponent < RectTransform >().DOScale( new Vector3( 1.08f, 1.08f, 1 ), 0.12f ) )
			.Append( imgWaveBoss.GetComponent < RectTransform >().DOScale( Vector3.one, 0.12f ) )
			.AppendInterval( 0.76f ).SetLoops( -1 )
			.Play();

		Transform trfContent = trfWaveBar.Find( "Content" );
		// Each child of Content is a wave capsule image whose own first child is its arrow object.
		// The arrays are sized to however many capsules the scene holds.
		int icntChild = trfContent.childCount;
		imgWaveCapsule = new Image[ icntChild ];
		goWaveCapsuleArrow = new GameObject[ icntChild ];
		for( int i = 0; i < icntChild; i++ ) {
			imgWaveCapsule[ i ] = trfContent.GetChild( i ).GetComponent < Image >();
			goWaveCapsuleArrow[i] = imgWaveCapsule[ i ].transform.GetChild( 0 ).gameObject;
		}

		// GetComponentsInChildren with true also collects GoodsItem components on inactive
		// objects, so hidden reward slots are included.
		stageSuccessGoodsItem = stageSuccessWindow.transform.Find( "bg" ).Find( "GetGoodsScroll" ).GetChild(0).GetComponentsInChildren<GoodsItem>(true);
		// The awaken count text is reached by a fixed child-index path, so any reordering of that
		// window's hierarchy changes which object is used.
		awakenNumber = awakenSuccessWindow.transform.Find( "bg" ).Find( "GetGoodsScroll" ).GetChild(0).GetChild(1).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
		//--------------------
		// 스테이지 실패.
		//--------------------
		Transform trfContentFail = canvasStageFail.transform;
		groupButtonFailed = trfContentFail.Find( "GroupButtonFailed" ).gameObject;
		txtFailed = trfContentFail.Find( "txtFailed" ).GetComponent < TextMeshProUGUI >();
		txtJellySad = trfContentFail.Find("sadJelly").GetChild(0).GetComponent <TextMeshProUGUI>();
		txtClose = trfContentFail.Find("imgClose").GetChild(0).GetComponent <TextMeshProUGUI>();
		// Five kind and go text slots are filled in pairs from the button group's texts. Even
		// indices go to kind and odd indices to go; for example, lo[4] and lo[5] fill slot 2. More
		// than ten texts, or an odd count, indexes out of range.
		txtLevelUpKind = new TextMeshProUGUI[5];
		txtLevelUpGo = new TextMeshProUGUI[5];

		TextMeshProUGUI[] lo = groupButtonFailed.GetComponentsInChildren < TextMeshProUGUI >( true );
		for ( int i = 0; i < lo.Length; i += 2 ) {
			txtLevelUpKind[ i / 2 ] = lo[ i ];
			txtLevelUpGo[ i / 2 ] = lo[ i + 1 ];
		}


		//--------------------
		// PVP.
		//--------------------
		Transform trfPvpContent = trfPvp;
		// PVP time and both HP sliders are looked up by child name under trfPvp.
		txtPvpTime = trfPvpContent.Find( "txtTime" ).GetComponent <TextMeshProUGUI>();
		sldPvpMyHp = trfPvpContent.Find( "sldMyHp" ).GetComponent <Slider>();
		sldPvpEnemyHp = trfPvpContent.Find( "sldEnemyHp" ).GetComponent <Slider>();


		//--------------------
		// 컨텐츠 잠금 확인.
		//--------------------
		UnlockCheck();
		
		//--------------------
		// Localize.
		//--------------------
		Localize();


		//--------------------
		// 데미지 텍스트 풀링.
		//--------------------
		goDmgTxts = new GameObject[ I_ObjDamCnt ];
		trfDmgTxts = new RectTransform[ I_ObjDamCnt ];
		txtDmgTxts = new TextMeshProUGUI[ I_ObjDamCnt ];
		dtaDmgTxts = new DOTweenAnimation[ I_ObjDamCnt ];

		goCharDmgTxts = new GameObject[ I_ObjDamCnt ];
		trfCharDmgTxts = new RectTransform[ I_ObjDamCnt ];
		txtCharDmgTxts = new TextMeshProUGUI[ I_ObjDamCnt ];
		dtaCharDmgTxts = new DOTweenAnimation[ I_ObjDamCnt ];

		for ( int i = 0; i < I_ObjDamCnt; ++i ) {
			goDmgTxts[ i ] = Instantiate( prfDmgTxt, trfDamages );
			goCharDmgTxts[ i ] = Instantiate( prfCharDmgTxt, trfCharDamages );
			goDmgTxts[ i ].name = FormatString.CombineAllString( "txtdam", i.ToString() );
			goCharDmgTxts[ i ].name = FormatString.CombineAllString( "txtdam", i.ToString() );
			trfDmgTxts[ i ] = goDmgTxts[ i ].GetComponent < RectTransform >();
			txtDmgTxts[ i ] = goDmgTxts[ i ].GetComponent < TextMeshProUGUI >();
			// Each pooled text keeps its RectTransform, text component and DOTweenAnimation cached
			// side by side, so reuse needs no GetComponent calls.
			dtaDmgTxts[ i ] = goDmgTxts[ i ].GetComponent < DOTweenAnimation >();

			trfCharDmgTxts[ i ] = goCharDmgTxts[ i ].GetComponent < RectTransform >();
			txtCharDmgTxts[ i ] = goCharDmgTxts[ i ].GetComponent < TextMeshProUGUI >();
			dtaCharDmgTxts[ i ] = goCharDmgTxts[ i ].GetComponent < DOTweenAnimation >();
		}

		//--------------------
		// 스테이지 시작시 등장연출.
		//--------------------
		seqStartStage = DOTween.Sequence().SetAutoKill( false ).SetUpdate( false )
			.AppendCallback( () => {
				//--------------------
				// 조작 불가.
				//--------------------
				imgBattleCover.color = Color.black;
				// First step of the stage-start sequence. The screen cover is set to opaque black
				// and shown, and then everything below is reset behind it during the 1 s fade to
				// transparent that follows.
				imgBattleCover.gameObject.SetActive( true );
				IVCameraController.SMoveCamera( V3_CharOrigin );

				// Stage time restarts from the configured timeout, and the label is refreshed at
				// once so the old value never shows.
				iStageTimeLeft = DataHandler.Const.stageTimeout;
				txtBattleTime.text = FormatString.TextTimeSec( iStageTimeLeft );

				// The wave counter is reset to 1, and the capsule bar is rebuilt for the stage's
				// total wave count.
				iWave = 1;
				iTotalWave = GetWaveTotal();
				SetWaveCapsule( iTotalWave );

				// The background and monster area are loaded for the current stage's area before
				// the first wave is set up.
				SetBg( DataHandler.GetArea( DataHandler.PlayData.curStage ).bgId );
				InitMonArea( false );
				SetStageAreaWave( DataHandler.PlayData.curStage, iWave );
			} )
			.Append( imgBattleCover.DOFade( 0, 1 ) )
			.AppendCallback( () => {

				SRefreshCharCloth();
				//--------------------
				// 불 켜지면서 캐릭터 등장.
				//--------------------
				imgBattleCover.gameObject.SetActive( false );
				ivChar.ResetDebuff();
				ivChar.SetStatus( BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, false, false, 1 );
				// The character is summoned far off screen at 10000,10000. Three tenths of a
				// second later the next step moves it to V3_CharOrigin, so it appears in place
				// after the light-on coroutine has started.
				ivChar.Summon( new Vector3( 10000, 10000, 0 ), true );
				StartCoroutine( "LightCharOn" );

				SRefreshCharCloth();
				SkillFade(false,true);
			} )
			.AppendInterval( .3f )
			.AppendCallback( () => {
				//--------------------
				// 탑승로봇 숨는 중인 캐릭터 뒤에서 앞으로 위치이동.
				//--------------------
				ivChar.transform.position = V3_CharOrigin;
				SRefreshCharCloth();
				if ( SoundMgr.EfcOn ) { asSummon.Play(); }
			} )
			.AppendInterval( .5f )
			.AppendCallback( () => {
				// Final start step: monsters are summoned, the camera starts tracing, the battle
				// pause is lifted, and the pets and guardian hidden during init come in.
				ShowTalkBox();
				SummonMonStage();
				//--------------------
				// 몬스터 접근 시작.
				//--------------------
				IVCameraController.SSetTrace( true );
				CreatureBase.SetBattlePause( false );
				for( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Summon();
				}
				ivGuardian.Summon();
			} )
			.Pause();





		//--------------------
		// 스테이지 캐릭 사망시 종용연출.
		//--------------------
		seqDieStage = DOTween.Sequence().SetAutoKill( false ).SetUpdate( false )
			.AppendCallback( () => {
				// doNotInterupt stays true for the whole death sequence and is cleared only in its
				// last step, blocking interruptions while the retry runs.
				doNotInterupt = true;
				CreatureBase.SetBattlePause( true );
				IVCameraController.SSetTrace( false );

				// StartCoroutine with a string name requires a LightCharOff coroutine method on
				// this component.
				StartCoroutine( "LightCharOff" );
			} )
			.AppendInterval( 1 )
			.AppendCallback( () => {
				// The cover is activated before its 0.5 s fade to opaque, so the reset that
				// follows happens out of view.
				imgBattleCover.gameObject.SetActive( true );
			} )
			.Append( imgBattleCover.DOFade( 1, 0.5f ) )
			.AppendCallback( () => {

				// Skills, monsters and pets are cleared before the fail scroll opens.
				StopAllSkill();
				UnsummonMon();

				for( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].OffPet();
				}

				OpenFailScroll();
				talkBox.HideObject();
				//--------------------
				// 맵 스크롤 리셋.
				//--------------------
				if( BgAndCameraChange) {
					ResetBgScroll();
					IVCameraController.CameraXRangeChange( 25 );	// 기본 상수 값 입니다.
					BgAndCameraChange =  false;
				}
				// The character's z is set to twice its y, the same rule used in every sequence.
				// For example, an origin y of -3 gives z = -6.
				Vector3 v3 = V3_CharOrigin;
				v3.z = v3.y * 2;
				trfChar.position = v3;
				IVCameraController.SMoveToCamera( 0.8f, trfChar.position );

				iStageTimeLeft = DataHandler.Const.stageTimeout;
				txtBattleTime.text = FormatString.TextTimeSec( iStageTimeLeft );

				iWave = 1;
				iTotalWave = GetWaveTotal();
				SetWaveCapsule( iTotalWave );

				// Stage item drop chances are recomputed before the wave is set up again.
				GetStageItemGetPercent();

				// The background and monster area are reloaded only when bChangeArea is set.
				// Otherwise only the wave is reset, with the current background kept.
				if( bChangeArea ) {
					SetBg( DataHandler.GetArea( DataHandler.PlayData.curStage ).bgId );
					InitMonArea( false );
				}
				SetStageAreaWave( DataHandler.PlayData.curStage, iWave );
				StageMgr.SRefreshStage();
				SoundMgr.SPlayBgm( 2 );
				SkillFade(false,true);
			} )
			.Append( imgBattleCover.DOFade( 0, 0.5f ) )
			.AppendInterval( F_AddYCharHp )
			.AppendCallback( () => {
				//--------------------
				// 체력바 시작까지 대기하며 캐릭 재생성.
				//--------------------
				CloseFailScroll();
				// Addressable assets are force-unloaded only after an area change, and only once
				// the cover has faded out again.
				if ( bChangeArea ) {
					AddressableMgr.SForceUnload();
				}
				imgBattleCover.gameObject.SetActive( false );
				ivChar.ResetDebuff();
				ivChar.SetStatus( BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, false, false, 1 );
				summonPos = ivChar.transform.position;
				ivChar.transform.position = new Vector3( 10000, 10000, 0 );
				ivChar.Summon();
				StartCoroutine( "LightCharOn" );
			} )
			.AppendInterval( .3f )
			.AppendCallback( () => {
				SRefreshCharCloth();
				ivChar.transform.position = summonPos;
				//--------------------
				// 탑승로봇 숨는 중인 캐릭터 뒤에서 앞으로 위치이동.
				//--------------------
				if ( SoundMgr.EfcOn ) { asSummon.Play(); }
			} )
			.AppendInterval( .5f )
			.AppendCallback( () => {
				ShowTalkBox();
				SummonMonStage();
				//--------------------
				// 몬스터 접근 시작.
				//--------------------
				IVCameraController.SSetTrace( true );
				CreatureBase.SetBattlePause( false );
				SetCharCostume();
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Summon();
				}
				ivGuardian.Summon();
				// Interruption is allowed again only after monsters, pets and the guardian are
				// back in play.
				doNotInterupt = false;
			} )
			.Pause();






		//--------------------
		// 스테이지 변경 연출.
		//--------------------
		seqChangeStage = DOTween.Sequence().SetAutoKill( false ).SetUpdate( false )
			.AppendCallback( () => {
				//--------------------
				// 조작 불가.
				//--------------------
				doNotInterupt = true;
				CreatureBase.SetBattlePause( true );
				// 추적 바로 꺼준다.
				IVCameraController.SSetTrace( false );
				// Experience and gold are awarded once per clear, and bClear is reset so a replay
				// of this sequence does not award them again. When AddStageExpGold reports a level
				// up, the particle plays and the player level UI refreshes.
				if ( bClear ) {
					bool leveled = AddStageExpGold();
					MissionMgr.SRefreshMission();
					if ( leveled ) {
						PlayPtcLvUp( trfChar.position );
						GameUIMgr.SSetPlayerLv();
					}
					bClear = false;
				}
			} )
			.AppendInterval( .8f )
			.AppendCallback( () => {
				//--------------------
				// 기존 스테이지의 몬스터를 퇴장원형.
				//--------------------
				UnsummonMon();
				if ( SoundMgr.EfcOn ) { asUnsummon.Play(); }
				ivChar.Unsummon();
				allDisableSummons(true);
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Unsummon();
				}
				ivGuardian.Unsummon();
				StartCoroutine( "LightCharOff" );
			} )
			.AppendInterval( 1.2f )
			.AppendCallback( () => {
				//--------------------
				// 다음 스테이지 정보 표시.
				//--------------------
				CloseSuccessWindow();
				StopAllSkill();

				talkBox.HideObject();
				Vector3 v3 = V3_CharOrigin;
				v3.z = v3.y * 2;
				trfChar.position = v3;
				IVCameraController.SMoveToCamera( 1.5f, trfChar.position );
			} )
			.AppendInterval( .8f )
			.AppendCallback( () => {
				// Content unlocks are checked against the cleared stage only when isUnlockCheck is
				// set.
				if ( isUnlockCheck ) {
					ContentUnlockCheck( DataHandler.PlayData.clearStage );
				}
				iStageTimeLeft = DataHandler.Const.stageTimeout;
				txtBattleTime.text = FormatString.TextTimeSec( iStageTimeLeft );

				iWave = 1;
				iTotalWave = GetWaveTotal();
				SetWaveCapsule( iTotalWave );

				GetStageItemGetPercent();

				SetStageAreaWave( DataHandler.PlayData.curStage, iWave );
				ivChar.ResetDebuff();
				ivChar.SetStatus( BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, false, false, 1 );
				// The character returns with fresh stats from BuffMgr and any debuffs cleared
				// before Summon.
				ivChar.Summon();
				StartCoroutine( "LightCharOn" );
				StageMgr.SRefreshStage();
				SoundMgr.SPlayBgm( 2 );
				SkillFade(false,true);
			} )
			.AppendInterval( .3f )
			.AppendCallback( () => {
				//--------------------
				// 캐릭터 등장 사운드.
				//--------------------
				SRefreshCharCloth();
				if ( SoundMgr.EfcOn ) { asSummon.Play(); }
			} )
			.AppendInterval( .5f )
			.AppendCallback( () => {
				ShowTalkBox();
				//--------------------
				// 몬스터 소환.
				//--------------------
				SummonMonStage();

				//--------------------
				// 몬스터 접근 시작.
				//--------------------
				IVCameraController.SSetTrace( true );
				CreatureBase.SetBattlePause( false );
				SetCharCostume();
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Summon();
				}
				ivGuardian.Summon();
				doNotInterupt = false;
			} )
			.Pause();






		//--------------------
		// 스테이지 지역 변경 연출.
		//--------------------
		seqChangeArea = DOTween.Sequence().SetAutoKill( false ).SetUpdate( false )
			.AppendCallback( () => {
				//--------------------
				// 조작 불가.
				//--------------------
				doNotInterupt = true;
				CreatureBase.SetBattlePause( true );
				// 추적 바로 꺼준다.
				IVCameraController.SSetTrace( false );
				// This reward block matches the stage-change one, except that missions are
				// refreshed before AddStageExpGold rather than after it.
				if ( bClear ) {
					MissionMgr.SRefreshMission();
					bool leveled = AddStageExpGold();
					if ( leveled ) {
						PlayPtcLvUp( trfChar.position );
						GameUIMgr.SSetPlayerLv();
					}
					bClear = false;
				}
			} )
			.AppendInterval( .8f )
			.AppendCallback( () => {
				//--------------------
				// 기존 스테이지의 몬스터를 퇴장원형.
				//--------------------
				UnsummonMon();
				if ( SoundMgr.EfcOn ) { asUnsummon.Play(); }
				ivChar.Unsummon();
				allDisableSummons(true);
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Unsummon();
				}
				ivGuardian.Unsummon();
				StartCoroutine( "LightCharOff" );
			} )
			.AppendInterval( 1.2f )
			.AppendCallback( () => {
				//--------------------
				// 다음 스테이지 정보 표시.
				//--------------------
				imgBattleCover.gameObject.SetActive( true );
				CloseSuccessWindow();
			} )
			.Append( imgBattleCover.DOFade( 1, 0.5f ) )
			.AppendCallback( () => {
				StopAllSkill();
				talkBox.HideObject();
				//--------------------
				// 맵 스크롤 리셋.
				//--------------------
				if ( BgAndCameraChange) {
					ResetBgScroll();
					IVCameraController.CameraXRangeChange( 25 );	// 기본 25값 입니다.
					BgAndCameraChange =  false;
				}

				Vector3 v3 = V3_CharOrigin;
				v3.z = v3.y * 2;
				trfChar.position = v3;
				// The camera jumps instantly here instead of gliding, since the cover hides the
				// move.
				IVCameraController.SMoveCamera( trfChar.position );
				if ( isUnlockCheck ) {
					ContentUnlockCheck( DataHandler.PlayData.clearStage );
				}
				iStageTimeLeft = DataHandler.Const.stageTimeout;
				txtBattleTime.text = FormatString.TextTimeSec( iStageTimeLeft );

				iWave = 1;
				iTotalWave = GetWaveTotal();
				SetWaveCapsule( iTotalWave );
				
				GetStageItemGetPercent();

				// The background and monster area are always reloaded in this sequence, unlike the
				// bChangeArea check in the death sequence.
				SetBg( DataHandler.GetArea( DataHandler.PlayData.curStage ).bgId );
				InitMonArea( false );
				SetStageAreaWave( DataHandler.PlayData.curStage, iWave );
				StageMgr.SRefreshStage();
				SoundMgr.SPlayBgm( 2 );
				SkillFade(false,true);
			} )
			.AppendInterval( .2f )
			.Append( imgBattleCover.DOFade( 0, 0.5f ) )
			.AppendCallback( () => {
				// Assets are force-unloaded once the new area is visible and the cover has faded
				// back out.
				AddressableMgr.SForceUnload();
				imgBattleCover.gameObject.SetActive( false );
				ivChar.ResetDebuff();
				ivChar.SetStatus( BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, false, false, 1 );
				ivChar.Summon();
				StartCoroutine( "LightCharOn" );
			} )
			.AppendInterval( .3f )
			.AppendCallback( () => {
				//--------------------
				// 캐릭터 등장 사운드.
				//--------------------
				SRefreshCharCloth();
				if ( SoundMgr.EfcOn ) { asSummon.Play(); }
			} )
			.AppendInterval( .5f )
			.AppendCallback( () => {
				ShowTalkBox();
				//--------------------
				// 몬스터 소환.
				//--------------------
				SummonMonStage();

				//--------------------
				// 몬스터 접근 시작.
				//--------------------
				IVCameraController.SSetTrace( true );
				CreatureBase.SetBattlePause( false );
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Summon();
				}
				ivGuardian.Summon();
				doNotInterupt = false;
			} )
			.Pause();







		//==================================================
		// 빌드 후 로딩 호출에서 이동.
		//--------------------------------------------------
		// 던전 스테이지 변경 연출.
		//--------------------------------------------------
		seqDungeonArea = DOTween.Sequence().SetAutoKill( false ).SetUpdate( false )
			.AppendCallback( () => {
				//--------------------
				// 조작 불가.
				//--------------------
				doNotInterupt = true;
				CreatureBase.SetBattlePause( true );
				// 추적 바로 꺼준다.
				IVCameraController.SSetTrace( false );
				// On dungeon entry bClear is cleared without any experience or gold award.
				if ( bClear ) {
					bClear = false;
				}
			} )
			.AppendInterval( .8f )
			.AppendCallback( () => {
				//--------------------
				// 기존 스테이지의 몬스터를 퇴장원형.
				//--------------------
				UnsummonMon();
				if ( SoundMgr.EfcOn ) { asUnsummon.Play(); }
				ivChar.Unsummon();
				allDisableSummons(true);
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Unsummon();
				}
				ivGuardian.Unsummon();
			} )
			.AppendInterval( .8f )
			.AppendCallback( () => {
				//--------------------
				// 다음 스테이지 정보 표시.
				//--------------------
				imgBattleCover.gameObject.SetActive( true );
				CloseSuccessWindow();
			} )
			.Append( imgBattleCover.DOFade( 1, 0.5f ) )
			.AppendCallback( () => {
				// The dungeon background replaces the stage background while the cover is opaque.
				SetBg( DungeonMgr.GetDungeonBg() );
				//--------------------
				// 맵 스크롤 리셋.
				//--------------------
				if ( BgAndCameraChange) {
					ResetBgScroll();
					IVCameraController.CameraXRangeChange( 25 );	// 기본 상수 값 입니다.
					BgAndCameraChange =  false;
				}

				StopAllSkill();

				Vector3 v3_char;
				// The character's start depends on the dungeon kind: a fixed point at -20,2 for
				// enhance stone, with the camera X range widened to 1000 and the flag set for a
				// later reset; a fixed point at -20,-6 with the robot shown for guardian;
				// otherwise a random point inside the V3_DgSummonMin to V3_DgSummonMax box.
				if ( DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.EnhanceStoneDG ) {
					v3_char = new Vector3( -20f, 2f, 0f );
					IVCameraController.CameraXRangeChange( 1000 );
					BgAndCameraChange = true;
				} else if( DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.GuardianDG ) {
					v3_char = new Vector3( -20f, -6f, 0f );
					GuardianMgr.setActiveRobot( true );
				} else {
					v3_char = new Vector3( UnityEngine.Random.Range( V3_DgSummonMin.x, V3_DgSummonMax.x ), UnityEngine.Random.Range( V3_DgSummonMin.y, V3_DgSummonMax.y ), 0 );
				}
				v3_char.z = v3_char.y * 2;
				trfChar.position = v3_char;
				IVCameraController.SMoveCamera( trfChar.position );

				SetDungeonSetting( false );

				// iStageTimeLeft is not reset in this sequence. The label shows whatever value it
				// holds after SetDungeonSetting.
				txtBattleTime.text = FormatString.TextTimeSec( iStageTimeLeft );

				iWave = 1;
				InitMonDungeon();
				// Each listed dungeon kind gets its own background music track. A kind not listed
				// keeps the music already playing.
				switch ( DungeonMgr.GetDungeonKind() ) {
					case DungeonMgr.DungeonKind.GoldDG:
					SoundMgr.SPlayBgm( 3 );
					break;
					case DungeonMgr.DungeonKind.EnhanceStoneDG:
					SoundMgr.SPlayBgm( 4 );
					break;
					case DungeonMgr.DungeonKind.PetDG:
					SoundMgr.SPlayBgm( 5 );
					break;
					case DungeonMgr.DungeonKind.AwakenStoneDG:
					SoundMgr.SPlayBgm( 6 );
					break;
					case DungeonMgr.DungeonKind.AwakenDG:
					SoundMgr.SPlayBgm( 7 );
					break;
					case DungeonMgr.DungeonKind.GuardianDG:
					SoundMgr.SPlayBgm( 8 );
					break;
				}
				SkillFade(false,true);

			} )
			.AppendInterval( .2f )
			.Append( imgBattleCover.DOFade( 0, 0.5f ) )
			.AppendCallback( () => {
				//--------------------
				// 불 켜지면서 캐릭터 등장.
				//--------------------
				imgBattleCover.gameObject.SetActive( false );
				ivChar.ResetDebuff();
				ivChar.SetStatus( BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, false, false, 1 );
				ivChar.Summon();
			} )
			.AppendInterval( .3f )
			.AppendCallback( () => {
				SRefreshCharCloth();
				//--------------------
				// 캐릭터 등장 사운드.
				//--------------------
				if ( SoundMgr.EfcOn ) { asSummon.Play(); }
			} )
			.AppendInterval( .5f )
			.AppendCallback( () => {
				ShowTalkBox();
				//--------------------
				// 몬스터 소환.
				//--------------------
				SummonMonDungeon();

				//--------------------
				// 몬스터 접근 시작.
				//--------------------
				IVCameraController.SSetTrace( true );
				CreatureBase.SetBattlePause( false );
				// The dungeon exit button is enabled only once the battle is running.
				DungeonMgr.OnOffBtnDungeonOut( true );
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Summon();
				}
				ivGuardian.Summon();
				doNotInterupt = false;
			} )
			.Pause();







		//--------------------
		// 던전 스테이지 웨이브 변경 연출.
		//--------------------
		seqDungeonStageArea = DOTween.Sequence().SetAutoKill( false ).SetUpdate( false )
			.AppendCallback( () => {
				//--------------------
				// 조작 불가.
				//--------------------
				doNotInterupt = true;
				CreatureBase.SetBattlePause( true );
				// 추적 바로 꺼준다.
				IVCameraController.SSetTrace( false );
			} )
			.AppendInterval( .8f )
			.AppendCallback( () => {
				//--------------------
				// 기존 스테이지의 몬스터를 퇴장원형.
				//--------------------
				UnsummonMon();
				if ( SoundMgr.EfcOn ) { asUnsummon.Play(); }
				ivChar.Unsummon();
				allDisableSummons(true);
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Unsummon();
				}
				ivGuardian.Unsummon();
			} )
			.AppendInterval( .8f )
			.AppendCallback( () => {
				//--------------------
				// 다음 스테이지 정보 표시.
				//--------------------
				StopAllSkill();
				talkBox.HideObject();
				// Wave changes inside a dungeon place the character randomly within the
				// V3_SummonMin to V3_SummonMax box, not the dungeon entry box.
				Vector3 v3_char = new Vector3( UnityEngine.Random.Range( V3_SummonMin.x, V3_SummonMax.x ), UnityEngine.Random.Range( V3_SummonMin.y, V3_SummonMax.y ), 0 );
				v3_char.z = v3_char.y * 2;
				trfChar.position = v3_char;
				IVCameraController.SMoveToCamera( 0.8f, trfChar.position );
			} )
			.AppendInterval( .8f )
			.AppendCallback( () => {
				SetDungeonSetting( false );

				txtBattleTime.text = FormatString.TextTimeSec( iStageTimeLeft );

				iWave = 1;
				// The dungeon wave is rebuilt from the dungeon level with the counter back at 1,
				// without reloading the background.
				SetDungeonWave( DungeonMgr.GetDungeonLevel(), iWave );
				ivChar.ResetDebuff();
				ivChar.SetStatus( BuffMgr.Instance.GetCharAtk(), BuffMgr.Instance.GetCharHp(), BuffMgr.Instance.GetCharCrtDam(), BuffMgr.Instance.GetCharCrtRate(), BuffMgr.Instance.GetCharMov(), BuffMgr.Instance.GetCharSpd(), F_CharRange, false, false, 1 );
				ivChar.Summon();
				
				SkillFade(false,true);
			} )
			.AppendInterval( .3f )
			.AppendCallback( () => {
				//--------------------
				// 캐릭터 등장 사운드.
				//--------------------
				SRefreshCharCloth();
				if ( SoundMgr.EfcOn ) { asSummon.Play(); }
			} )
			.AppendInterval( .5f )
			.AppendCallback( () => {
				ShowTalkBox();
				//--------------------
				// 몬스터 소환.
				//--------------------
				SummonMonDungeon();

				//--------------------
				// 몬스터 접근 시작.
				//--------------------
				IVCameraController.SSetTrace( true );
				CreatureBase.SetBattlePause( false );
				for ( int i = 0; i < ivPets.Length; ++i ) {
					ivPets[ i ].Summon();
				}
				ivGuardian.Summon();
				// Clearing doNotInterupt last marks the end of the wave-change sequence.
				doNotInterupt = false;
			} )
			.Pause();
		//==================================================
		//==================================================



		--iLoading;
	}
}
