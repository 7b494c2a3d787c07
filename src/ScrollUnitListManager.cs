/*
 * Builds and drives a horizontally scrolling carousel of party units, with one card per unit
 * showing its sprite, attack stars, grade level, skill, name and power-up cost, plus a row of page
 * dots and a two-line description of the centred unit. Start creates the shared texts and launches
 * InstantiateItemPic, which builds every card (through CreatUnitObject and the indexed
 * _createText) and adds it to the scroll list. After that, Update calls ChangePicPosScale every
 * frame. It reacts only when the list has moved, enlarging whichever card sits in the centre
 * window, recording it as _selectIndex and refreshing the description through UintText. Pressing
 * the power-up button opens a PowerUsing dialog, and _powerUpSucess then raises the selected
 * unit's grade, saves it and redraws that card by looking up its children by name. _monsterdata is
 * shared "current unit" state, so each method that reads it relies on it having been loaded for
 * the right unit first.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class ScrollUnitListManager : MonoBehaviour
{
    public GameObject ItemContainer_;
    public PowerUsing PowerUsing;
    public UIScrollList uiItemScrollList_;
    public UIListItemContainer listItem;
    public PackedSprite UnitBase_;
    public PackedSprite UnitChara_;
    public PackedSprite UnitCharaGray_;
    public PackedSprite UnitIconAttack_;
    public PackedSprite UnitIconAttackSmall_;
    public PackedSprite UnitLv_;
    public PackedSprite UnitLevelNum_;
    public PackedSprite UnitLevelMax_;
    public PackedSprite UnitNameBallon_;
    public PackedSprite UnitNumberBase_;
    public PackedSprite UnitGp_;
    public GameObject UnitLeftHand_;
    public GameObject UnitRightHand_;
    public GameObject NumDot_;
    public PackedSprite UnitNumDot_;
    public PackedSprite UnitNumCurrent_;
    public SpriteText UnitText;
    public UIButton btnPowerUp;
    public SpriteText UText;
    /// <summary>
    /// Set to 1 at the end of Start; Update does nothing until then.
    /// </summary>
    private int _StartFinish;
    /// <summary>
    /// Grade at which a unit counts as maxed; cards switch to the "max" base frame and label at
    /// this value.
    /// </summary>
    private int _levelMax = 10;
    /// <summary>
    /// Number of cards built and scanned. It is overwritten in Start with the party size, so the
    /// initial 5 is never used for layout.
    /// </summary>
    private int _UnitCount = 5;
    private AnimeManager _anim;
    /// <summary>
    /// Card roots indexed by carousel position; only the first _UnitCount slots are filled.
    /// </summary>
    private GameObject[] _listItemContainer;
    /// <summary>
    /// World x of card 0 when last laid out, used to skip relayout on frames where the list has not
    /// scrolled.
    /// </summary>
    private float _oldPosX;
    /// <summary>
    /// Shared current-unit data. Builders, refresh and power-up code all read whatever was loaded
    /// last.
    /// </summary>
    private MonsterData _monsterdata;
    /// <summary>
    /// Carousel index of the centred card; OrderUnit[_selectIndex] gives its unit id.
    /// </summary>
    private int _selectIndex;
    /// <summary>
    /// Marker that sits over the page dot of the centred card.
    /// </summary>
    private PackedSpriteManager UnitNumCurrent;
    /// <summary>
    /// Player's total GP display, created by the parameterless _createText; not the per-card cost
    /// texts.
    /// </summary>
    private SpriteText gpText;
    private bool isPowerUpUsing;
    private SpriteText ExplainTextTop;
    private SpriteText ExplainTextDown;
    /// <summary>
    /// Unit ids in carousel order; position i in every indexed name maps to OrderUnit[i].
    /// </summary>
    private int[] OrderUnit;
    public virtual void Start()
    {
        // Both description lines are separate copies of the UText template, filled later by
        // UintText.
        ExplainTextTop = ((SpriteText)(UnityEngine.Object.Instantiate(UText)));
        ExplainTextDown = ((SpriteText)(UnityEngine.Object.Instantiate(UText)));
        _anim = AnimeManager.GetInstance();
        _UnitCount = UserData.partyIndexes.Length;
        OrderUnit = UserData.GetOrderUnit(UserData.partyIndexes);
        _createText();
        // When the coroutine starts, it runs synchronously up to its first yield, so every card
        // exists before the first Update sees _StartFinish == 1.
        btnPowerUp.SetValueChangedDelegate(obj => { this._pushPowerUp(); }); StartCoroutine_Auto(InstantiateItemPic()); _StartFinish = 1;
    }
    public virtual void Update()
    {
        // Runs every frame after Start; ChangePicPosScale returns at once when nothing moved.
        if (_StartFinish == 1) ChangePicPosScale();
    }
    /// <summary>
    /// Coroutine that builds one card per party unit, lays them out, waits briefly, then flattens
    /// the list's z and re-applies vertical offsets.
    /// </summary>
    private IEnumerator InstantiateItemPic()
    {
        // Fixed room for eight cards; the loop writes indexes 0 to _UnitCount - 1.
        _listItemContainer = new GameObject[8];
        UnitNumCurrent = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitNumCurrent_, Vector3.zero, Quaternion.identity)));
        UnitNumCurrent.name = "UnitNumCurrent";
        UnitNumCurrent.transform.parent = NumDot_.transform;
        // Starts over dot 0. ChangePicPosScale/ChangePicPos later move it to x = -107 + 35*i.
        UnitNumCurrent.transform.localPosition = new Vector3(-107, 275, -5);
        UnitNumCurrent.gameObject.layer = gameObject.layer;
        {
            int index = 0;
            while (index < _UnitCount)
            {
                int i = index++;
                // Must be loaded before CreatUnitObject and _createText below, which read
                // _monsterdata rather than taking the unit as a parameter.
                _monsterdata = DataBase.GetMonsterData(OrderUnit[i]);
                {
                    PackedSpriteManager UnitNumDot = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitNumDot_, Vector3.zero, Quaternion.identity)));
                    UnitNumDot.name = string.Format("UnitNumDot_{0}", i);
                    UnitNumDot.transform.parent = NumDot_.transform;
                    // Dots are spaced 35 apart. For example, i = 2 gives x = -105 + 70 = -35; the
                    // current marker at -107 + 70 = -37 sits 2 to the left and 2 nearer the camera
                    // (z -5 vs -3).
                    UnitNumDot.transform.localPosition = new Vector3(-105 + i * 35, 275, -3);
                    UnitNumDot.gameObject.layer = gameObject.layer;
                }
                _listItemContainer[i] = ((GameObject)(UnityEngine.Object.Instantiate(ItemContainer_, Vector3.zero, Quaternion.identity)));
                _listItemContainer[i].name = string.Format("Container_{0}", i);
                {
                    PackedSpriteManager UnitChara = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitChara_, Vector3.zero, Quaternion.identity)));
                    UnitChara.name = string.Format("UnitChara_{0}", i);
                    UnitChara.transform.parent = _listItemContainer[i].transform;
                    UnitChara.transform.localPosition = new Vector3(-110, 30, -25);
                    UnitChara.gameObject.layer = gameObject.layer;
                    // Frame index is the unit id itself, so the character sprite sheet is
                    // addressed by id.
                    UnitChara.SetAnim(0, OrderUnit[i]);
                    // Empty holder for the base, star icons and level pieces; its children get
                    // index-suffixed names that SetUnitObjectData finds later.
                    GameObject UnitObject = new GameObject();
                    UnitObject.name = string.Format("UnitObject_{0}", i);
                    UnitObject.transform.parent = _listItemContainer[i].transform;
                    UnitObject.transform.localPosition = new Vector3(0, 0, 0);
                    UnitObject.gameObject.layer = gameObject.layer;
                    CreatUnitObject(UnitObject, i);
                }
                {
                    PackedSpriteManager NameBallon = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitNameBallon_, Vector3.zero, Quaternion.identity)));
                    NameBallon.name = string.Format("UnitNameBallon_{0}", i);
                    NameBallon.transform.parent = _listItemContainer[i].transform;
                    NameBallon.transform.localPosition = new Vector3(30, 90, -30);
                    NameBallon.gameObject.layer = gameObject.layer;
                }
                {
                    PackedSpriteManager NumberBase = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitNumberBase_, Vector3.zero, Quaternion.identity)));
                    NumberBase.name = string.Format("UnitNumberBase_{0}", i);
                    NumberBase.transform.parent = _listItemContainer[i].transform;
                    NumberBase.transform.localPosition = new Vector3(0, -85, -30);
                    NumberBase.gameObject.layer = gameObject.layer;
                }
                {
                    PackedSpriteManager UnitGp = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitGp_, Vector3.zero, Quaternion.identity)));
                    UnitGp.name = string.Format("UnitGp_{0}", i);
                    UnitGp.transform.parent = _listItemContainer[i].transform;
                    UnitGp.transform.localPosition = new Vector3(-63, -88, -35);
                    UnitGp.gameObject.layer = gameObject.layer;
                }
                // Card index and unit id are passed separately because names use the carousel
                // index while the cost lookup uses the id.
                _createText(i, OrderUnit[i]);
                uiItemScrollList_.AddItem(_listItemContainer[i]);
                UIListItemContainer lic = ((UIListItemContainer)(_listItemContainer[i].GetComponent("UIListItemContainer")));
                // Called after all children are parented, so the container's scan includes them.
                lic.ScanChildren();
            }
        }
        // First layout pass. _oldPosX is still 0 here, so the early-return check only skips it if
        // card 0 is at world x 0.
        ChangePicPosScale();
        uiItemScrollList_.UpdateCamera();
        // Waits before forcing the list's local z to 0 and redoing vertical offsets, then records
        // _oldPosX so Update's first check compares against this settled position.
        yield return new WaitForSeconds(0.05f);
        {
            Vector3 listPos = uiItemScrollList_.gameObject.transform.localPosition;
            listPos.z = 0;
            uiItemScrollList_.gameObject.transform.localPosition = listPos;
        }
        ChangePicPos();
        _oldPosX = _listItemContainer[0].transform.position.x;
    }
    /// <summary>
    /// Redraws an existing card in place after its unit's data changed, finding each child by the
    /// name CreatUnitObject gave it. It reads _monsterdata, which must already hold the data for
    /// OrderUnit[selectIndex]. GameObject.Find searches by name across the scene, so these names
    /// must stay unique.
    /// </summary>
    public virtual void SetUnitObjectData(int selectIndex)
    {
        PackedSpriteManager UnitBase = ((PackedSpriteManager)(UnityEngine.GameObject.Find("UnitBase_" + selectIndex).GetComponent("PackedSpriteManager")));
        // Base frame 0 while below max grade, frame 1 once maxed, matching CreatUnitObject.
        if (_monsterdata.gradeLevel < _levelMax)
        {
            UnitBase.SetAnim(0, 0);
        }
        else
        {
            UnitBase.SetAnim(0, 1);
        }
        // Tens digit counts large star icons, ones digit counts small ones. For example, atk = 23
        // shows large icons 0 and 1 and small icons 0, 1 and 2.
        int atk = _monsterdata.atkStarNum(1);
        {
            int index = 0;
            while (index < 5)
            {
                int i = index++;
                PackedSpriteManager UnitIconAttack = ((PackedSpriteManager)(UnityEngine.GameObject.Find("UnitIconAttack_" + i + "_" + selectIndex).GetComponent("PackedSpriteManager")));
                if (atk / 10 > i)
                {
                    Vector3 pos = UnitIconAttack.transform.localPosition;
                    // Icons are not disabled. They are shown at z -25 or pushed to z -1000 to hide
                    // them.
                    pos.z = -25;
                    UnitIconAttack.transform.localPosition = pos;
                }
                else
                {
                    Vector3 pos = UnitIconAttack.transform.localPosition;
                    pos.z = -1000;
                    UnitIconAttack.transform.localPosition = pos;
                }
            }
        }
        {
            int index = 0;
            while (index < 10)
            {
                int i = index++;
                PackedSpriteManager UnitIconAttack = ((PackedSpriteManager)(UnityEngine.GameObject.Find("UnitIconAttackSmall_" + i + "_" + selectIndex).GetComponent("PackedSpriteManager")));
                if (atk % 10 > i)
                {
                    Vector3 pos = UnitIconAttack.transform.localPosition;
                    pos.z = -25;
                    UnitIconAttack.transform.localPosition = pos;
                }
                else
                {
                    Vector3 pos = UnitIconAttack.transform.localPosition;
                    pos.z = -1000;
                    UnitIconAttack.transform.localPosition = pos;
                }
            }
        }
        PackedSpriteManager UnitLv = ((PackedSpriteManager)(UnityEngine.GameObject.Find("UnitLv_" + selectIndex).gameObject.GetComponent("PackedSpriteManager")));
        PackedSpriteManager UnitLevelNum = ((PackedSpriteManager)(UnityEngine.GameObject.Find("UnitNum_" + selectIndex).gameObject.GetComponent("PackedSpriteManager")));
        PackedSpriteManager UnitLevelMax = ((PackedSpriteManager)(UnityEngine.GameObject.Find("UnitLevelMax_" + selectIndex).gameObject.GetComponent("PackedSpriteManager")));
        if (_monsterdata.gradeLevel < _levelMax)
        {
            // Level sprite frames are zero-based, so grade 3 shows frame 2.
            UnitLevelNum.SetAnim(0, _monsterdata.gradeLevel - 1);
            {
                Vector3 pos = UnitLv.transform.localPosition;
                pos.z = -30;
                UnitLv.transform.localPosition = pos;
            }
            {
                Vector3 pos = UnitLevelNum.transform.localPosition;
                pos.z = -30;
                UnitLevelNum.transform.localPosition = pos;
            }
            {
                Vector3 pos = UnitLevelMax.transform.localPosition;
                pos.z = -1000;
                UnitLevelMax.transform.localPosition = pos;
            }
        }
        else
        {
            {
                Vector3 pos = UnitLv.transform.localPosition;
                pos.z = -1000;
                UnitLv.transform.localPosition = pos;
            }
            {
                Vector3 pos = UnitLevelNum.transform.localPosition;
                pos.z = -1000;
                UnitLevelNum.transform.localPosition = pos;
            }
            {
                Vector3 pos = UnitLevelMax.transform.localPosition;
                pos.z = -30;
                UnitLevelMax.transform.localPosition = pos;
            }
        }
        // Local lookup of this card's cost text; it shadows the gpText field, which holds the
        // total GP display.
        SpriteText gpText = ((SpriteText)(UnityEngine.GameObject.Find("GpText_" + selectIndex).GetComponent("SpriteText")));
        // The literal 10 here must agree with _levelMax for the cost text and the max label to
        // switch together.
        if (_monsterdata.gradeLevel >= 10)
        {
            gpText.Text = "---";
        }
        else
        {
            gpText.Text = CommaDelimited(UserData.GetPowerUpScore(OrderUnit[selectIndex], _monsterdata.gradeLevel));
        }
    }
    /// <summary>
    /// Creates the per-card base, 5 large and 10 small attack icons, and the level label, number
    /// and max label under UnitObject, using the same show/hide rules as SetUnitObjectData. Reads
    /// _monsterdata, so InstantiateItemPic loads the unit first.
    /// </summary>
    private void CreatUnitObject(GameObject UnitObject, int selectIndex)
    {
        PackedSpriteManager UnitBase = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitBase_, Vector3.zero, Quaternion.identity)));
        UnitBase.name = string.Format("UnitBase_{0}", selectIndex);
        UnitBase.transform.parent = UnitObject.transform;
        UnitBase.transform.localPosition = Vector3.zero;
        UnitBase.transform.localScale = new Vector3(1, 1, 1);
        UnitBase.gameObject.layer = gameObject.layer;
        if (_monsterdata.gradeLevel < _levelMax)
        {
            UnitBase.SetAnim(0, 0);
        }
        else
        {
            UnitBase.SetAnim(0, 1);
        }
        int atk = _monsterdata.atkStarNum(1);
        {
            int index = 0;
            while (index < 5)
            {
                int i = index++;
                PackedSpriteManager UnitIconAttack = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitIconAttack_, Vector3.zero, Quaternion.identity)));
                UnitIconAttack.name = string.Format("UnitIconAttack_{0}_{1}", i, selectIndex);
                UnitIconAttack.transform.parent = UnitObject.transform;
                UnitIconAttack.transform.localScale = new Vector3(1, 1, 1);
                // Large icons are spaced 32 apart from x -9, so icon 4 is at x 119.
                UnitIconAttack.transform.localPosition = new Vector3(-9 + 32 * i, 37, -25);
                UnitIconAttack.gameObject.layer = gameObject.layer;
                if (atk / 10 > i)
                {
                    Vector3 pos = UnitIconAttack.transform.localPosition;
                    pos.z = -25;
                    UnitIconAttack.transform.localPosition = pos;
                }
                else
                {
                    Vector3 pos = UnitIconAttack.transform.localPosition;
                    pos.z = -1000;
                    UnitIconAttack.transform.localPosition = pos;
                }
            }
        }
        {
            int index = 0;
            while (index < 10)
            {
                int i = index++;
                PackedSpriteManager UnitIconAttack = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitIconAttackSmall_, Vector3.zero, Quaternion.identity)));
                UnitIconAttack.name = string.Format("UnitIconAttackSmall_{0}_{1}", i, selectIndex);
                UnitIconAttack.transform.parent = UnitObject.transform;
                UnitIconAttack.transform.localScale = new Vector3(1, 1, 1);
                // Small icons are spaced 16 apart from x -18, so icon 9 is at x 126, on a lower
                // row (y 16).
                UnitIconAttack.transform.localPosition = new Vector3(-18 + 16 * i, 16, -25);
                UnitIconAttack.gameObject.layer = gameObject.layer;
                if (atk % 10 > i)
                {
                    Vector3 pos = UnitIconAttack.transform.localPosition;
                    pos.z = -25;
                    UnitIconAttack.transform.localPosition = pos;
                }
                else
                {
                    Vector3 pos = UnitIconAttack.transform.localPosition;
                    pos.z = -1000;
                    UnitIconAttack.transform.localPosition = pos;
                }
            }
        }
        PackedSpriteManager UnitLv = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitLv_, Vector3.zero, Quaternion.identity)));
        UnitLv.name = string.Format("UnitLv_{0}", selectIndex);
        UnitLv.transform.parent = UnitObject.transform;
        UnitLv.transform.localPosition = new Vector3(-127, -30, -30);
        UnitLv.transform.localScale = new Vector3(1, 1, 1);
        UnitLv.gameObject.layer = gameObject.layer;
        PackedSpriteManager UnitLevelNum = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitLevelNum_, Vector3.zero, Quaternion.identity)));
        UnitLevelNum.name = string.Format("UnitNum_{0}", selectIndex);
        UnitLevelNum.transform.parent = UnitObject.transform;
        UnitLevelNum.transform.localPosition = new Vector3(-80, -28, -30);
        UnitLevelNum.transform.localScale = new Vector3(1, 1, 1);
        UnitLevelNum.gameObject.layer = gameObject.layer;
        // Frame set even when maxed; the number is then hidden by the z move below.
        UnitLevelNum.SetAnim(0, _monsterdata.gradeLevel - 1);
        PackedSpriteManager UnitLevelMax = ((PackedSpriteManager)(UnityEngine.Object.Instantiate(UnitLevelMax_, Vector3.zero, Quaternion.identity)));
        UnitLevelMax.name = string.Format("UnitLevelMax_{0}", selectIndex);
        UnitLevelMax.transform.parent = UnitObject.transform;
        UnitLevelMax.transform.localScale = new Vector3(1, 1, 1);
        UnitLevelMax.transform.localPosition = new Vector3(-103, -29, -30);
        UnitLevelMax.gameObject.layer = gameObject.layer;
        // Below max, "Lv" and the number are shown and the max label hidden; at max, the reverse.
        if (_monsterdata.gradeLevel < _levelMax)
        {
            {
                Vector3 pos = UnitLv.transform.localPosition;
                pos.z = -30;
                UnitLv.transform.localPosition = pos;
            }
            {
                Vector3 pos = UnitLevelNum.transform.localPosition;
                pos.z = -30;
                UnitLevelNum.transform.localPosition = pos;
            }
            {
                Vector3 pos = UnitLevelMax.transform.localPosition;
                pos.z = -1000;
                UnitLevelMax.transform.localPosition = pos;
            }
        }
        else
        {
            {
                Vector3 pos = UnitLv.transform.localPosition;
                pos.z = -1000;
                UnitLv.transform.localPosition = pos;
            }
            {
                Vector3 pos = UnitLevelNum.transform.localPosition;
                pos.z = -1000;
                UnitLevelNum.transform.localPosition = pos;
            }
            {
                Vector3 pos = UnitLevelMax.transform.localPosition;
                pos.z = -30;
                UnitLevelMax.transform.localPosition = pos;
            }
        }
    }
    /// <summary>
    /// Applies centre-card layout whenever the list has scrolled. Every card gets either full size
    /// at y 0 or 0.6 scale at y -45. The centred card also sets _selectIndex and moves the page
    /// marker, and the description is refreshed at the end.
    /// </summary>
    private void ChangePicPosScale()
    {
        // Only card 0's world x is compared; since the cards scroll together, an unchanged value
        // means no scroll happened.
        if (_listItemContainer[0].transform.position.x == _oldPosX) return;
        {
            int index = 0;
            while (index < _UnitCount)
            {
                int i = index++;
                // The centre window is world x in (354, 646]. For example, x = 500 or x = 646 is
                // centred, while x = 354 or x = 700 is not. If no card falls inside, _selectIndex
                // keeps its previous value.
                if (_listItemContainer[i].transform.position.x > 646 || !(_listItemContainer[i].transform.position.x > 354))
                {
                    _listItemContainer[i].transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                    Vector3 pos = _listItemContainer[i].transform.localPosition;
                    pos.y = -45;
                    _listItemContainer[i].transform.localPosition = pos;
                }
                else
                {
                    _listItemContainer[i].transform.localScale = new Vector3(1f, 1f, 1f);
                    Vector3 pos = _listItemContainer[i].transform.localPosition;
                    pos.y = 0;
                    _listItemContainer[i].transform.localPosition = pos;
                    UnitNumCurrent.transform.localPosition = new Vector3(-107 + 35 * i, 275, -5);
                    _selectIndex = i;
                }
            }
        }
        _oldPosX = _listItemContainer[0].transform.position.x;
        // Refreshes the description for the unit now selected.
        UintText();
    }
    /// <summary>
    /// Same window test as ChangePicPosScale, but it only resets vertical offsets and the page
    /// marker. Scale and _selectIndex are left unchanged.
    /// </summary>
    private void ChangePicPos()
    {
        {
            int index = 0;
            while (index < _UnitCount)
            {
                int i = index++;
                if (_listItemContainer[i].transform.position.x > 646 || !(_listItemContainer[i].transform.position.x > 354))
                {
                    Vector3 pos = _listItemContainer[i].transform.localPosition;
                    pos.y = -45;
                    _listItemContainer[i].transform.localPosition = pos;
                }
                else
                {
                    Vector3 pos = _listItemContainer[i].transform.localPosition;
                    pos.y = 0;
                    _listItemContainer[i].transform.localPosition = pos;
                    UnitNumCurrent.transform.localPosition = new Vector3(-107 + 35 * i, 275, -5);
                }
            }
        }
    }
    /// <summary>
    /// Completes a power-up of the centred unit: raises its grade by one, saves it, redraws its
    /// card and reloads the total GP display from UserData.gp. It depends on _monsterdata still
    /// holding the data _pushPowerUp loaded for OrderUnit[_selectIndex].
    /// </summary>
    public virtual void _powerUpSucess()
    {
        _monsterdata.gradeLevel = _monsterdata.gradeLevel + 1;
        _monsterdata.Save();
        SetUnitObjectData(_selectIndex);
        gpText.Text = CommaDelimited(UserData.gp);
    }
    /// <summary>
    /// Button handler. It reloads the centred unit's data, ignores the press at grade 10 or above,
    /// and otherwise opens a PowerUsing dialog in front of the carousel (z -50), passing the unit
    /// id and this object.
    /// </summary>
    private void _pushPowerUp()
    {
        _monsterdata = DataBase.GetMonsterData(OrderUnit[_selectIndex]);
        if (_monsterdata.gradeLevel >= 10) return;
        var PU = ((PowerUsing)(UnityEngine.Object.Instantiate(this.PowerUsing, new Vector3(0, 0, -50), Quaternion.identity)));
        PU.ShowPowerUsing(OrderUnit[_selectIndex], gameObject);
    }
    /// <summary>
    /// index is the carousel index used in object names; unitId is the unit id used for the cost
    /// lookup.
    /// </summary>
    private void _createText(int index, int unitId)
    {
        // Skill, cost and name texts are all copies of the UnitText template, parented to the card
        // so they scroll and scale with it.
        SpriteText SkillText = ((SpriteText)(UnityEngine.Object.Instantiate(UnitText)));
        SkillText.color = Color.white;
        SkillText.SetCharacterSize(30);
        SkillText.text = _monsterdata.skillDispName(1);
        SkillText.name = string.Format("SkillText_{0}", index);
        SkillText.transform.parent = _listItemContainer[index].transform;
        SkillText.transform.localPosition = new Vector3(50, -15, -40);
        SkillText.gameObject.layer = gameObject.layer;
        SpriteText GpText = ((SpriteText)(UnityEngine.Object.Instantiate(UnitText)));
        GpText.color = Color.white;
        GpText.SetCharacterSize(45);
        // Maxed units show "---" instead of a cost, the same rule SetUnitObjectData uses when
        // refreshing.
        if (_monsterdata.gradeLevel >= 10)
        {
            GpText.text = "---";
        }
        else
        {
            GpText.text = CommaDelimited(UserData.GetPowerUpScore(unitId, _monsterdata.gradeLevel));
        }
        GpText.name = string.Format("GpText_{0}", index);
        GpText.transform.parent = _listItemContainer[index].transform;
        GpText.transform.localPosition = new Vector3(20, -60, -40);
        GpText.gameObject.layer = gameObject.layer;
        SpriteText CharaText = ((SpriteText)(UnityEngine.Object.Instantiate(UnitText)));
        CharaText.color = UserData.ColorHex(2645964);
        CharaText.SetCharacterSize(30);
        CharaText.text = _monsterdata.masterName;
        CharaText.name = string.Format("CharaText_{0}", index);
        CharaText.transform.parent = _listItemContainer[index].transform;
        CharaText.transform.localPosition = new Vector3(25, 118, -40);
        CharaText.gameObject.layer = gameObject.layer;
    }
    /// <summary>
    /// Formats with thousands grouping and a single 0 placeholder, so 1234567 becomes "1,234,567"
    /// and 0 becomes "0"; the separator follows the current culture.
    /// </summary>
    private string CommaDelimited(int inValue)
    {
        return string.Format("{0:#,0}", inValue);
    }
    /// <summary>
    /// Creates the total GP text. It is not parented, so its position is in world space and it does
    /// not move with the list.
    /// </summary>
    private void _createText()
    {
        gpText = ((SpriteText)(UnityEngine.Object.Instantiate(UnitText)));
        gpText.SetCharacterSize(37);
        gpText.Text = CommaDelimited(UserData.gp);
        gpText.color = Color.black;
        gpText.transform.localPosition = new Vector3(860, -19, -10);
    }
    /// <summary>
    /// Loads the centred unit's data into _monsterdata and splits its description over two lines at
    /// 22 characters. A 30-character text puts characters 0-21 on the top line and the remaining 8
    /// on the bottom line. A text shorter than 22 goes on the top line only, moved down to y -521.
    /// A text of exactly 22 characters takes the split branch with an empty bottom line.
    /// </summary>
    public virtual void UintText()
    {
        _monsterdata = DataBase.GetMonsterData(OrderUnit[_selectIndex]);
        if (_monsterdata.text.Length < 22)
        {
            ExplainTextTop.text = _monsterdata.text;
            ExplainTextDown.text = null;
            ExplainTextTop.transform.localPosition = new Vector3(185, -521, -10);
        }
        else
        {
            var str = _monsterdata.text;
            ExplainTextTop.text = str.Substring(0, 22);
            ExplainTextDown.text = str.Substring(22, _monsterdata.text.Length - 22);
            ExplainTextTop.transform.localPosition = new Vector3(185, -495, -10);
        }
        ExplainTextTop.color = Color.white;
        ExplainTextTop.SetCharacterSize(47);
        // Both description lines reuse the CharaText_{n} naming pattern also given to each card's
        // name text.
        ExplainTextTop.name = string.Format("CharaText_{0}", _selectIndex);
        ExplainTextTop.gameObject.layer = gameObject.layer;
        ExplainTextDown.color = Color.white;
        ExplainTextDown.SetCharacterSize(47);
        ExplainTextDown.name = string.Format("CharaText_{0}", _selectIndex);
        ExplainTextDown.transform.localPosition = new Vector3(185, -547, -10);
        ExplainTextDown.gameObject.layer = gameObject.layer;
    }
}
