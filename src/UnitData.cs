/*
 * Holds the runtime state of one battle unit. It is built from a MonsterData record and a
 * CharaManager, which owns the field grid and the other units. SetParam derives base stats from
 * the master data at a given level, and calcBuffEffect folds active buffs into the effect fields;
 * each public stat getter returns base plus effect. updateUnitCalc runs an acting unit's
 * frame-counted cycle WAIT, ATK_WAIT, ATK_DELAY or HEAL_WAIT, then back through returnState.
 * updateEnemyCalc works from the target's side: units found in the grid near it take it as a
 * target, and splash areas hit it. Damage and healing both end in receiveDamage, which clamps hp
 * and on defeat pays rewards and rolls a drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * UnitData.
 */
public class UnitData {
    
    /**
     * UnitData.
     * @param inUnitId ユニットID
     * @param data モンスターマスターデータ
     * @param inType キャラクタータイプ
     * @param inCharaManager キャラクタマネージャー
     */
    public UnitData(int inUnitId, MonsterData data, Param.CharaType inType, int inInitLevel, CharaManager inCharaManager) {
        unitId = inUnitId;
        charaType = inType;
        charaManager = inCharaManager;

        // charaType and charaManager are set first because SetUnitData switches on charaType and
        // SetParam checks it for the attack item.
        SetUnitData(data, inInitLevel);
    }

    /**
     * UnitData.
     * @param inUnitId ユニットID
     * @param data モンスターマスターデータ
     * @param inType キャラクタータイプ
     * @param inCharaManager キャラクタマネージャー
     */
    public UnitData(int inUnitId, MonsterData data, Param.CharaType inType, CharaManager inCharaManager) {
        unitId = inUnitId;
        charaType = inType;
        charaManager = inCharaManager;

        // Same as the other constructor with the starting level fixed at 1.
        SetUnitData(data, 1);
    }

    /**
     * ユニットのキャラタイプ
     */
    public Param.CharaType charaType { get; set; }

    /**
     * ユニットのキャラクター状態
     */
    public Param.CharaState charaState { get; set; }
    /**
     * マスターデータ
     */
    public MonsterData monsterData { get; set; }
    /**
     * ユニットのマスタID
     */
    public int masterId { get { return monsterData.masterId; } }

    /**
     * 英語名
     */
    public string masterName { get { return monsterData.enMasterName; } }

    public int uniqueId { get { return monsterData.uniqueId; } }
    public string uniqueName { get { return monsterData.uniqueName; } }

    /**
     * ユニットのタイプ（いらないかも）
     */
    public int unitType { get { return monsterData.unitType; } }

    public int maxLevel { get { return monsterData.maxLevel; } }

    /**
     * ユニットのユニークID
     */
    public int unitId { get; set; }
    /**
     * ユニットのレベル
     */
    public int level { get; set; }

    /// <summary>
    /// Uses &gt;=, so a level above the master's maximum also counts as maxed.
    /// </summary>
    public bool isLevelMax { get { return level >= maxLevel; } }

    public int gradeLevel { get { return monsterData.gradeLevel; } }

    /**
     * ユニットのHP
     */
    public int hp { get; set; }

    public int baseMaxHp { get; set; }
    public int baseAtk { get; set; }
    public int baseDef { get; set; }
    public int baseMove { get; set; }
    public int baseAspd { get; set; }
    public int baseRange { get; set; }

    /// <summary>
    /// Frames of attack motion before the hit lands; see the ATK_WAIT branch of updateUnitCalc.
    /// </summary>
    public int atkWait { get; set; }

    /// <summary>
    /// Effect values are rebuilt from scratch by calcBuffEffect and should not be set elsewhere,
    /// since the next recalculation overwrites them.
    /// </summary>
    public int effectMaxHp { get; set; }
    public int effectAtk { get; set; }
    public int effectDef { get; set; }
    public int effectMove { get; set; }
    public int effectAspd { get; set; }
    public int effectRange { get; set; }

    /// <summary>
    /// Example: baseMaxHp 100 with a buff giving effectMaxHp 20 gives maxHp 120.
    /// </summary>
    public int maxHp { get { return baseMaxHp + effectMaxHp; } }
    public int atk { get { return baseAtk + effectAtk; } }
    public int def { get { return baseDef + effectDef; } }
    public int move { get { return baseMove + effectMove; } }
    public int aspd { get { return baseAspd + effectAspd; } }
    public int range { get { return baseRange + effectRange; } }

    public int buyCost { get { return monsterData.buyCost(level); } }
    public int sellCost { get { return monsterData.sellCost(level); } }

    /// <summary>
    /// destroyNum counts kills by this unit since SetUnitData; destroyTotalNum reads and writes the
    /// count stored on the MonsterData record itself.
    /// </summary>
    public int destroyNum { get; set; }
    public int destroyTotalNum
    {
        get { return monsterData.destroyNum; }
        set { monsterData.destroyNum = value; }
    }

    /// <summary>
    /// getCost and getScore are the amounts added to UserData.cost and UserData.score when this
    /// unit is defeated.
    /// </summary>
    public int getCost { get; set; }

    public int getScore { get; set; }

    /// <summary>
    /// Drop bands compared against a Helper.GetRandom(9999) roll in _getDropId; C is checked first,
    /// then B, then A.
    /// </summary>
    public int dropRateA { get; set; }
    public int dropRateB { get; set; }
    public int dropRateC { get; set; }

    public bool isAttack { get; set; }
    public bool isMultiAttack { get; set; }
    public int dotId { get { return monsterData.dotId(level); } }
    public int animId { get { return monsterData.animId(level); } }

    public int defaultSkillId { get { return monsterData.defaultSkillId(level); } }

    private Param.MoveType _moveType { get; set; }
    public Param.MoveType moveType
    {
        get { return _moveType; }
        set { _moveType = value; }
    }

    public string text { get { return monsterData.text; } }

    private int[] _damageTypes { get; set; }
    public int[] damageTypes
    {
        get { return _damageTypes; }
        set { _damageTypes = value; }
    }

    private int[] _registBuffIds { get; set; }
    public int[] registBuffIds
    {
        get { return _registBuffIds; }
        set { _registBuffIds = value; }
    }

    public Param.Element element { get { return monsterData.element(level); } }

    public List<BuffData> buffDatas { get; set; }

    /// <summary>
    /// SELL and GOAL count as dead too, so units in those states skip every update and buff tick.
    /// </summary>
    public bool isDead
    {
        get
        { return charaState == Param.CharaState.DEAD || charaState == Param.CharaState.DEFEATED || charaState == Param.CharaState.SELL || charaState == Param.CharaState.GOAL; } }

    // ユニットが配置されているか（コースとユニットストック以外に配置されている場合True）
    public bool isSetField
    {
        // True for every state except STOCK and DEAD, including DEFEATED and GOAL.
        get
        { return charaState != Param.CharaState.STOCK && charaState != Param.CharaState.DEAD; }
    }

    // 摸倣AWTプログレス
    private int _aspdProgress { get; set; }

    // 摸倣ATKWaitプログレス
    private int _atkWaitProgress { get; set; }

    // AWT
    public float editorAWT { get { return charaState == Param.CharaState.WAIT ? 1f : (float) _aspdProgress / aspd; } }

    /**
     * 攻撃・回復する対象
     */
    public List<UnitData> targetUnitDatas { get; set; }

    /**
     * エリア攻撃の中心となるユニットID
     */
    public int centerUnitId { get; set; }

    /**
     * エリア攻撃の中心座標（上記IDのユニットが死亡していた時用）
     */
    public Vector2 extraCenterPos { get; set; }

    /**
     * エリア攻撃の攻撃範囲（上記IDのユニットが死亡していた時用）
     */
    public int extraRange { get; set; }

    /**
     * キャラのフィールドデータ
     */
    public CharaFieldData charaField { get; set; }

    /**
     * キャラクターマネージャー
     */
    public CharaManager charaManager { get; set; }

    /// <summary>
    /// Looked up from the skill master in SetParam each time the level changes.
    /// </summary>
    private SkillMaster _defaultSkillData { get; set; }

    public SkillMaster defaultSkillData
    {
        get { return _defaultSkillData; }
        set { _defaultSkillData = value; }
    }

    /// <summary>
    /// The element table of this unit as a target; _attackEnemy asks it for the damage rate of the
    /// incoming skill's element.
    /// </summary>
    private ElementMaster _elementData { get; set; }

    public ElementMaster elementData
    {
        get { return _elementData; }
        set { _elementData = value; }
    }
    #region Field and Action.
    /**
     * ユニットのデータをセットする.
     * @param data モンスターマスターデータ
     */
    public void SetUnitData (MonsterData data, int inInitLevel) {

        // マスターデータ
        monsterData = data;
        
        // キル数
        destroyNum = 0;
        // Buff.
        buffDatas = new List<BuffData> ();
        // Attack.
        isAttack = false;
        isMultiAttack = false;
        // Targets are collected across frames and emptied by calcAttack after each hit.
        targetUnitDatas = new List<UnitData> ();

        // SetParam comes after the lists are reset and before the state is set; it also refills hp
        // to maxHp.
        SetParam(inInitLevel);
        
        // 状態
        switch (charaType) {
            
            // PC units start ready to act (WAIT), enemies start in STOCK; other types keep
            // whatever charaState already held.
            case Param.CharaType.PC:
                charaState = Param.CharaState.WAIT;
                break;
            
            case Param.CharaType.ENEMY:
                charaState = Param.CharaState.STOCK;
                break;
        }
    }

    /**
     * ユニットの計算.
     */
    public void updateUnitCalc () {
    
        // Dead units return before the buff tick at the end, so their buffs stop counting down.
        if (isDead) {
            return;
        }
        
        switch (charaState) {
            
            // 待機状態
            case Param.CharaState.WAIT:
                
                // 攻撃系なら攻撃判定処理へ
                if (defaultSkillData.isAttack()) {
                    // An attacker only raises isAttack here; it is picked up later when an enemy's
                    // _calcCheckAttack finds it in range.
                    isAttack = true;
                }
                // 支援系ならユニットのレンジ内にいるかを確認する
                else {
                
                    // _checkSupportRange fills targetUnitDatas with every other unit in range as a
                    // side effect.
                    if (_checkSupportRange()) {
                        actionMotion(this);
                        setState (Param.CharaState.ATK_WAIT);
                        isAttack = false;
                    }
                }
                break;

            // 行動準備完了
            case Param.CharaState.ATK_WAIT:
                
                // 複数回攻撃の場合スキップ
                if (isMultiAttack) {
                    // For CIRCLE skills isAttack stays true while enemies register, so each scan
                    // that finds this unit can still add a target. Clearing both flags here closes
                    // that window.
                    isAttack = false;
                    isMultiAttack = false;
                }
                    
                // モーションが終了した場合
                if (_atkWaitProgress > atkWait) {
                    
                    _atkWaitProgress = 0;
                    
                    // calcAttack applies the skill to the collected targets and then empties the
                    // list.
                    calcAttack();
                    // After the hit the unit waits out the rest of its attack speed (aspd, counted
                    // since ATK_WAIT began): ATK_DELAY for attackers, HEAL_WAIT for support skills.
                    setState (defaultSkillData.isAttack() ? Param.CharaState.ATK_DELAY : Param.CharaState.HEAL_WAIT);
                }
                // モーション中
                else {
                    _atkWaitProgress ++;
                }
                // Delayモーション待ち
                _aspdProgress ++;
                
                break;

            // Attack Move Delay状態
            case Param.CharaState.ATK_DELAY:
    
                // MoveDelayフレーム分の待機処理
                if (_aspdProgress > aspd) {
                    
                    // The counter is reset before returnState so the next cycle starts from zero.
                    // With aspd 10 the unit leaves the delay once the counter, which also ran
                    // during ATK_WAIT, passes 10.
                    _aspdProgress = 0;
                    returnState();
                }
                // 待機処理
                _aspdProgress ++;
                
                break;
            
            // Mirrors ATK_DELAY for support skills.
            case Param.CharaState.HEAL_WAIT:
                
                if (_aspdProgress > aspd) {
                    
                    _aspdProgress = 0;
                    returnState();
                }
                _aspdProgress ++;

                break;
        }
        // Buffs tick on every live frame, including states this switch ignores such as DAMAGE or
        // WALK.
        _actionBuffEffect();
    }
    
    /**
     * ユニットの計算.
     */
    public void updateEnemyCalc () {
        if (isDead) {
            return;
        }

        // Direct attacks are resolved before splash damage within the same frame.
        _calcCheckAttack();
        _calcCheckExtraAttack();
        
        _actionBuffEffect();
    }
    
    /**
     * モンスターの攻撃判定.
     */
    private void _calcCheckAttack () {

        // The grid returns ids of units that it ties to this unit's collision position; each is
        // checked below as a possible attacker.
        List<int> unitIds = charaManager.boxCellData.getUnitRangeFromBoxes(charaField.collisionPos);
        
        foreach (int id in unitIds) {
            UnitData data = charaManager.getUnit (id);
            
            // Only units that raised isAttack in their WAIT state are considered.
            if (! data.isAttack)
                continue;
            
            // checkActionEnabled adds this unit to the attacker's target list when it passes.
            if (! data.checkActionEnabled (this)) {
                continue;
            }

            // The attacker enters ATK_WAIT here, from the target's update, not from its own.
            data.setState (Param.CharaState.ATK_WAIT);
            
            switch (data.defaultSkillData.target) {
                
                case SkillMaster.SkillTarget.ONE_ENEMY:
                case SkillMaster.SkillTarget.SPLASH:

                    data.actionMotion (this);
                    
                    // Once a single-target or splash attacker has a target, isAttack drops, so it
                    // locks onto the first enemy that reaches it.
                    if (data.targetUnitDatas.Count > 0) {
                        data.isAttack = false;
                    }
                    break;
                
                case SkillMaster.SkillTarget.CIRCLE:
                    // CIRCLE attackers leave isAttack set so further enemies can join the same
                    // hit.
                    data.isMultiAttack = true;
                    break;
            }
        }
    }

    /**
     * 攻撃可能な対象かどうかをチェックする.
     * @param inEnemyData 敵のデータ
     * @return true : 可能 / false : 不可
     */
    public bool checkActionEnabled (UnitData inEnemyData) {

        // 支援スキルの場合何もしない.
        if (! defaultSkillData.isAttack()) {
            // The checks run in order: attack skill, shared damage type, then range. Only a unit
            // that passes all three is appended as a target.
            return false;
        }
        if (! _isDamageType(inEnemyData)) {
            return false;
        }
        if (! _checkTargetRange (charaField.collisionPos, inEnemyData.charaField.collisionPos, range)) {
            return false;
        }
        targetUnitDatas.Add (inEnemyData);
        return true;
    }

    /**
     * 範囲スキルの攻撃判定.
     */
    private void _calcCheckExtraAttack () {
        
        // Ids of units whose recorded splash areas the grid ties to this unit's position.
        List<int> unitIds = charaManager.boxCellData.getExtraRanges (charaField.collisionPos);
    
        foreach (int id in unitIds) {
            
            UnitData data = charaManager.getUnit (id);
            
            // The splash center was already hit directly in calcAttack, so it is skipped here to
            // avoid a second hit.
            if (data.centerUnitId == unitId) {
                continue;
            }
            // The distance is measured from the splash center to this unit against the splash's
            // own range, not the attacker's position or range.
            if (! _checkTargetRange (data.extraCenterPos, charaField.collisionPos, data.extraRange)) {
                continue;
            }
            // Splash hits suppress the attacker's hit effect and scale attack by splashDamageRate,
            // which is always 1.
            data.actionSkill (data.defaultSkillData, this, true, splashDamageRate);
        }
    }

    /**
     * 支援スキルかどうかの判定をする.
     */
    private bool _checkSupportSkill () {

        // 支援系のスキルならTrue
        if (! defaultSkillData.isAttack()) {
            return true;
        }
        return false;
    }

    /**
     * 判定範囲内に存在するかどうか.
     * @return Boolean
     */
    public bool _checkSupportRange() {

        // Scans every grid box tied to this unit's range and reports whether at least one other
        // unit within range was added to targetUnitDatas.
        bool isExist = false;

        Vector2[] boxPos = charaManager.boxCellData.getBoxPosFromUnitRange (unitId);
        
        foreach (Vector2 pos in boxPos) {
            List<int> unitIds = charaManager.boxCellData.getUnitFromBoxes (pos);
            
            foreach (int id in unitIds) {

                // The unit never targets itself.
                if (id == unitId) {
                    continue;
                }
                UnitData data = charaManager.getUnit (id);
                
                if (! _checkTargetRange (charaField.collisionPos, data.charaField.collisionPos, range)) {
                    continue;
                }
                targetUnitDatas.Add (data);
                isExist = true;
            }
        }
        return isExist;
    }
    
    /**
     * 対象が範囲内にいるかのチェックをする.
     * @param inAttackerPos 判定する攻撃者の座標
     * @param inTargetPos 判定対象の座標
     * @param inRange 判定のレンジ
     * @return 範囲内の場合True
     */
    public Boolean _checkTargetRange (Vector3 inAttackerPos, Vector3 inTargetPos, int inRange) {
        
        // レンジは2乗してから判定する
        float distance = inRange * inRange;
        
        // 座標同士の距離を計算
        float posDistance = (inAttackerPos - inTargetPos).sqrMagnitude;
        
        // Compares squared values and is strict. Example: range 3 gives 9; a target at (2,2) from
        // the origin gives 8 and is in range, while one exactly 3 away is out.
        return distance > posDistance;
    }
    
    /**
     * ダメージタイプがあっているか.
     * @param inTarget ターゲットのユニットデータ
     * @return true : あっている / false : あっていない
     */
    public Boolean _isDamageType (UnitData inTarget) {
        
        // True if any damage type of this unit's skill matches any type of the target; an empty
        // array on either side gives false.
        foreach (int attackType in defaultSkillData.damageTypes) {
            
            foreach (int damageType in inTarget.damageTypes) {
            
                if (attackType == damageType) {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
    
    #region Attack and Heal.
    /**
     * 攻撃・回復のモーションを行う.
     * @param inEnemyPosition 対象の座標
     */
    public void actionMotion (UnitData inEnemyData) {

        // 向きの判定
        float rotate = _calcRotate (charaField.targetPos, inEnemyData.charaField.targetPos);
        
        // Because _calcRotate shifts the angle by 180, a target straight to the right gives 180
        // and takes this branch, while one straight to the left gives 360 and takes the other.
        if (90f < rotate && rotate < 270f) {
            // 方向が左方向だったら
            charaField.setChara(false);

        } else {
            // 右方向
            charaField.setChara(true);
        }
        // The exec effect plays at the start of the motion; the hit effect comes later from
        // actionSkill.
        _actionEffect (defaultSkillData.execEffectName, charaField, inEnemyData.charaField, rotate);
    }

    /**
     * 座標間の角度を求める.
     * @param basePos 起点の座標
     * @param targetPos 終点の座標
     * @return 角度
     */
    public float _calcRotate (Vector3 basePos, Vector3 targetPos) {
        
        // Identical positions return 0 rather than the atan2 result, which the facing check treats
        // as the right-side branch.
        if (basePos == targetPos) {
            return 0;
        }
        // そのままアークタンを求める
        float radian = Mathf.Atan2 (targetPos.y - basePos.y, targetPos.x - basePos.x);

        // ラジアンから角度に変換しとく
        float rotate = radian * 180.0f / Mathf.PI > 180 ? radian * 180.0f / Mathf.PI - 180 : radian * 180.0f / Mathf.PI + 180;

        // Results lie in (0, 360]. Example: a target straight up gives atan2 90 degrees, returned
        // as 270; straight down gives -90, returned as 90.
        return rotate;
    }

    /**
     * エフェクトを起動する.
     * @param effectName エフェクト名
     */
    public void _actionEffect (string[] effectNames, CharaFieldData inSelfField, CharaFieldData inTargetField, float rotate) {

        // Only the first name is tested; if it is empty, no effect in the array plays.
        if (string.IsNullOrEmpty (effectNames[0])) {
            return;
        }
        for (int i = 0; i < effectNames.Length; i ++) {
            EffectManager.GetInstance().Set (effectNames[i], inSelfField, inTargetField, rotate);
        }
    }

    /**
     * 攻撃計算を行う.
     */
    public void calcAttack () {
     
        // Every collected target is handled in one pass, and the list is emptied at the end
        // whatever happened to each.
        foreach (UnitData data in targetUnitDatas) {
            
            switch (defaultSkillData.target) {
                case SkillMaster.SkillTarget.ONE_ENEMY:
                case SkillMaster.SkillTarget.CIRCLE:
                // SUPPORT skills follow the same path; actionSkill chooses healing from the skill
                // type.
                case SkillMaster.SkillTarget.SUPPORT:

                    // Targets that died since being collected are skipped, with no effect and no
                    // damage.
                    if (! data.isDead) {
                        actionSkill(defaultSkillData, data);
                    }
                    break;
                
                case SkillMaster.SkillTarget.SPLASH:
                    // The splash center and radius are stored both in the grid and on this unit,
                    // so each enemy's _calcCheckExtraAttack can find the area and test its
                    // distance to the center.
                    centerUnitId = data.unitId;
                    charaManager.boxCellData.setExtraRange (unitId, data.charaField.collisionPos, defaultSkillData.range);
                    extraCenterPos = data.charaField.collisionPos;
                    extraRange = defaultSkillData.range;
                    if (! data.isDead) {
                        // The center takes the direct hit without a hit effect.
                        actionSkill(defaultSkillData, data, false);
                    }
                    break;
            }
        }
        // Cleared so the next cycle gathers fresh targets.
        targetUnitDatas.Clear();

    }

    private float splashDamageRate = 1;

    /**
     * 攻撃・回復の範囲を出す.
     */
    public void actionSkill (SkillMaster inSkillData, UnitData inTargetUnit, bool isEffectEnabled = true, float damageRate = 1)
    {
        
        // 角度を求める
        float rotate = _calcRotate (charaField.targetPos, inTargetUnit.charaField.targetPos);
        
        // Buffの処理
        _buffEffect (inTargetUnit, inSkillData);

        // エフェクトアクション
        if (isEffectEnabled) {
            // The buff was applied above, so a skill of type NONE still buffs its target before
            // the type check returns.
            _actionEffect (inSkillData.hitEffectName, charaField, inTargetUnit.charaField, rotate);
        }

        // 効果のないエフェクトデータの場合終了する
        if (inSkillData.type == (int) Param.SkillType.NONE)
            return;
        
        // レベルに応じた攻撃を算出する
        int value = (int) (atk * damageRate);
        
        // 攻撃なら敵に、回復なら味方に使用
        if (inSkillData.isAttack()) {
            // The value passed on is atk times damageRate truncated to an int; with atk 45 and
            // rate 1 it is 45.
            _attackEnemy (value, inTargetUnit, inSkillData);
        } else {
            _healFriend (value, inTargetUnit, inSkillData);
        }
    }

    /**
     * 敵を攻撃する.
     * @param effect 攻撃力
     * @param inEnemyData 攻撃対象のユニットマスターデータ.
     */
    private void _attackEnemy (int effect, UnitData inEnemyData, SkillMaster inSkillData) {

        // 属性倍率を加味したダメージ
        float rate = inEnemyData.elementData.attackRate(inSkillData.element);
        // Example: getEffect returns 50 and the element rate is 1.5, giving 75. Against def 20
        // that is 55 damage; def above 75 gives 0, never a heal.
        int attack = Mathf.Max ((int) (inSkillData.getEffect(level, effect) * rate) - inEnemyData.def, 0);
        // The attacker is passed along so kill credit goes to it.
        inEnemyData.receiveDamage (attack, this);
    }
    
    /**
     * 回復処理.
     * @param effect 回復量
     * @param inFriendData 回復対象のユニットマスターデータ.
     */
    private void _healFriend (int effect, UnitData inFriendData, SkillMaster inSkillData) {
        // Healing is negative damage with no defense applied; getAfterHp caps the result at maxHp.
        inFriendData.receiveDamage (- inSkillData.getEffect(level, effect), this);
    }
    #endregion
    
    #region Buff.
    /**
     * バフの効果をつける.
     * @param inTargetData 対象のデータ
     * @param inSkillData スキルデータ
     */
    private void _buffEffect (UnitData inTargetData, SkillMaster inSkillData) {

        // A buffId of -1 means the skill carries no buff.
        if (inSkillData.buffId == -1) {
            return;
        }

        // A target that lists the buff id in registBuffIds ignores it completely.
        if (inTargetData.registBuffIds != null) {
            foreach (int registBuff in inTargetData.registBuffIds) {
                if (registBuff == inSkillData.buffId) {
                    return;
                }
            }
        }

        foreach (BuffData data in inTargetData.buffDatas) {
            
            if (inSkillData.buffId == data.buffId) {
                // A buff the target already has is not stacked; only its remaining time resets to
                // the full duration for this level.
                data.restFrame = inSkillData.getBuffFrame(level);
                return;
            }
        }
        _addBuff (inTargetData, inSkillData);
    }
    
    /**
     * バフの状態を付与する.
     * @param inTargetData 対象のデータ
     * @param inSkillData スキルデータ
     */
    private void _addBuff (UnitData inTargetData, SkillMaster inSkillData) {

        BuffData data = new BuffData(inSkillData.buffData, inSkillData.getBuffFrame(level));
                
        inTargetData.buffDatas.Add (data);

        // エフェクトバフの生成
        if (! string.IsNullOrEmpty (inSkillData.buffData.effectName)) {
            // The effect id is kept so the effect can be queued for removal when the buff expires.
            data.effectId = EffectManager.GetInstance().Set (inSkillData.buffData.effectName, inTargetData.charaField, inTargetData.charaField, 0);
        }
        // The target's stats are recalculated at once so the new buff applies before its next
        // action.
        inTargetData.calcBuffEffect();
    }
    
    /**
     * バフ優先度によるソート.
     */
    public class buffPrioritySortClass : IComparer {
        /// <summary>
        /// Orders BuffMaster objects by ascending priority, using the difference of the two values.
        /// </summary>
        int IComparer.Compare (object x, object y) {
            
            BuffMaster A = (BuffMaster) x;
            BuffMaster B = (BuffMaster) y;

            return A.priority - B.priority;
        }
    }
    /**
     * ユニットに対するバフ効果を計算する.
     */
    public void calcBuffEffect () {
        // Effects are zeroed first so repeated calls never add up.
        _resetEffectStatus();

        // デバフ数を考慮してリセット
        if (buffDatas.Count == 0) {
            // With no buffs left, the unit's color is restored.
            charaField.resetColor();
            return;
        }
        // Buffの効果に優先度をつける
        buffDatas.Sort (new Comparison<BuffData> ((a, b) => (b.priority - a.priority)));

        // エフェクトを現在一つのBuffにつき一つに制限する！　違ったらここの処理を調整
        ArrayList buffCategory = new ArrayList();
        bool isEffectColor = false;
        // The list is sorted highest priority first, and only the first buff of each category
        // applies. Example: two buffs in one category with priorities 5 and 2 give only the 5.
        foreach (BuffData data in buffDatas) {

            if (buffCategory.Contains (data.category)) {
                continue;
            }
            // updateEffectStatus reads the current combined stat, so a later buff is computed on a
            // value already raised by earlier ones.
            updateEffectStatus (data.buffData);

            // エフェクトカラー変更
            if (! isEffectColor && data.buffData.effectColor != Color.white) {
                // The color comes from the highest-priority applied buff whose color is not white.
                charaField.unitColor = data.buffData.effectColor;
                isEffectColor = true;
            }
            buffCategory.Add (data.category);
        }
    }
    
    /**
     * 状態異常ユニットが行動するときの処理を書く.
     */
    private void _actionBuffEffect () {
        // Decrements every buff's restFrame once per call and removes the expired ones.
        if (buffDatas.Count == 0)
            return;

        bool isLessBuff = false;
        ArrayList removeList = new ArrayList();
        foreach (BuffData data in buffDatas) {
            // 効果時間が切れた場合
            if (data.restFrame <= 0) {
                // Only non-negative effect ids are queued for removal.
                if (data.effectId >= 0) {
                    EffectManager.GetInstance().AddRemoveList (data.effectId);
                }

                // Expired buffs are collected and removed after the loop, because removing from a
                // List inside its foreach throws.
                removeList.Add (data);
                isLessBuff = true;
            }
            // The counter is checked before it drops. Example: restFrame 3 is removed on the
            // fourth call.
            data.restFrame --;
        }
        foreach (BuffData data in removeList) {
            buffDatas.Remove (data);
        }

        if (isLessBuff) {
            // Stats are rebuilt only when something expired.
            calcBuffEffect();
        }
    }
    #endregion
    
    #region Damage.
    /**
     * ダメージを受ける.
     * @param damage ダメージ値
     * @param inEnemyData 敵（自分を倒したユニットのマスター）
     */
    private void receiveDamage (int damage, UnitData inEnemyData) {

        // getAfterHp receives the sign-flipped value, so damage lowers hp and heals raise it. It
        // also sets DEFEATED at zero, which makes isDead true below.
        hp = getAfterHp (- damage);
        
        // The health gauge shows hp as a fraction of the combined maxHp.
        charaField.gaugeMesh.progress = (float) hp / maxHp;
        
        // 死亡していたら
        if (isDead) {
            // Kill credit goes to the attacker, both per unit and on its master record.
            inEnemyData.destroyNum ++;
            inEnemyData.destroyTotalNum ++;

            // Rewards go to the static UserData totals.
            UserData.cost += getCost;
            UserData.score += getScore;
            int dropId = _getDropId ();
            if (dropId >= 0) {
                charaManager.actionDropItem (dropId, charaField.targetPos);
            }
        } else {
            // Any call that is not lethal, heals included, sets the DAMAGE state.
            setState (Param.CharaState.DAMAGE);
        }
    }

    private int _getDropId () {
        int dropId = -1;
        int rate = Helper.GetRandom (9999);

        // The bands are cumulative. Example: with C=100, B=200 and A=300, a roll below 100 gives
        // 2, below 300 gives 1, below 600 gives 0, and anything else gives -1.
        if (rate < dropRateC) {
            // 最小金額アイテムドロップの場合
            return 2;
        } else if (rate < dropRateB + dropRateC) {
            // 小金額アイテムドロップの場合
            return 1;
        } else if (rate < dropRateA + dropRateB + dropRateC) {
            // 大金額アイテムドロップの場合
            return 0;
        }
        return dropId;
    }
    #endregion
    
    #region Action method.
    /**
     * レベルアップのGoldを調べる
     */
    public int GetLevelupCost() {

        // Returns 0 at or above the maximum level.
        if (maxLevel <= level)
            return 0;

        // The price of a level-up is the buy cost of the next level.
        return monsterData.buyCost(level + 1);
    }

    /**
     * 売却時のコストを調べる
     */
    public int GetSellCost() {

        // During battle the refund is halved with integer division, so 101 becomes 50.
        return charaManager.isStart ?
            (monsterData.sellCost (level) / 2) :        // 戦闘時は半額キャッシュバック
            monsterData.sellCost (level);
    }

    /**
     * ユニットのレベルアップ
     */
    public void LevelUp() {
        
        // 次のレベルにして計算をする
        SetParam (level + 1);
        // SetParam rewrites the base stats and refills hp; calcBuffEffect then re-applies the
        // existing buffs on top of the new base.
        calcBuffEffect();
        
        // エフェクトを呼び出す
        charaManager.activeLevelupEffect (charaField);
        charaField.levelupAnim (level);
        charaManager.appearUnitEffect(charaField);
        charaManager.fieldAtlas[charaField.getAtlasType ()].onUpdate(0);
    }

    /**
     * レベルに応じたステータスを設定する.
     */
    public void SetParam (int inAfterLevel) {
        
        level = inAfterLevel;
        baseMaxHp = monsterData.hp(level);
        // hp is refilled to maxHp on every call, using effectMaxHp as it stands before any buff
        // recalculation.
        hp = maxHp;

        if (charaType == Param.CharaType.PC && ItemManager.IsUsedItem (Param.Items.ATTACK)) {
            // The item value is truncated to an int before multiplying; a value of 2 with atk 30
            // gives 60.
            baseAtk = monsterData.atk(level) * (int)ItemManager.GetItemEffectValue (Param.Items.ATTACK);
        } else {
            baseAtk = monsterData.atk(level);
        }
        baseDef = monsterData.def(level);
        baseMove = monsterData.move(level);
        atkWait = monsterData.atkWait(level);
        baseAspd = monsterData.aspd(level);
        baseRange = monsterData.range(level);

        // The skill and element tables are looked up again, because the ids can change with the
        // level.
        defaultSkillData = (SkillMaster) DataBase.GetMasterData (DataBase.MasterNames.MASTER_SKILL, defaultSkillId);
        elementData = (ElementMaster) DataBase.GetMasterData (DataBase.MasterNames.MASTER_ELEMENT, (int) element);
        
        moveType = monsterData.moveType(level);
        damageTypes = monsterData.damageTypes(level);
        registBuffIds = monsterData.registBuffIds(level);
    }

    /**
     * 状態を戻す.
     */
    public void returnState () {
        
        // PC units go back to WAIT and enemies to WALK; other types keep their current state.
        switch (charaType) {
         
            // ユニットの状態を待機に
            case Param.CharaType.PC:
                setState (Param.CharaState.WAIT);
                break;
            
            // 敵キャラを進行（WALK）に
            case Param.CharaType.ENEMY:
                setState (Param.CharaState.WALK);
                break;
        }
    }

    /**
     * 死亡時.
     */
    public void dead () {
        // Also counts the unit in enemyDestroyNum and lowers the manager's charaTotalNum.
        setState (Param.CharaState.DEAD);
        charaField.dealloc();

        charaManager.enemyDestroyNum ++;
        // 敵キャラクターの数を減らしておく.
        charaManager.charaTotalNum --;
    }

    /**
     * 売却時.
     */
    public void sold () {
        // The manager releases the unit before its field object is freed.
        setState (Param.CharaState.DEAD);
        charaManager.releaseUnit (this);
        charaField.dealloc();
    }

    /**
     * ユニットの状態を変更する.
     * @param state キャラクター状態
     */
    public void setState (Param.CharaState state) {

        // The animation is refreshed on every call, even when the state does not change.
        charaState = state;
        charaField.setAnim (level, charaState);

        switch (charaState) {

            case Param.CharaState.DEFEATED:
                // The voice id is masterId modulo Param.ENEMY_CORRECTION.
                SoundManager.GetInstance().playVoice((SoundManager.VOICE_ID)(masterId % Param.ENEMY_CORRECTION));
                charaManager.viewGetCost (getCost, charaField.collisionPos);
                break;

            case Param.CharaState.GOAL:
                // A unit reaching GOAL raises the manager's limit by one, counts in
                // enemyDestroyNum and plays the crystal animation.
                charaManager.addLimitNum (1);
                charaManager.enemyDestroyNum ++;

                charaManager.mapManager.drawMap.animationCrystal();
                break;
        }
    }

    /**
     * 変更後のHPを算出する.
     * @parma damage ダメージ値
     * @return 変化後のHP
     */
    private int getAfterHp (int damage) {
        // Example: hp 30 with -50 becomes 0 and triggers DEFEATED; hp 90 with +20 and maxHp 100
        // becomes 100.
        int afterHp = hp + damage;
        
        if (afterHp <= 0) {
            afterHp = 0;
            setState (Param.CharaState.DEFEATED);
        } else if (afterHp > maxHp) {
            afterHp = maxHp;
        }
        return afterHp;
    }
    #endregion

    #region Buff.
    /**
     * ステータス効果を初期化する.
     */
    private void _resetEffectStatus () {
        
        effectMaxHp = 0;
        effectAtk = 0;
        effectDef = 0;
        effectMove = 0;
        effectAspd = 0;
        effectRange = 0;
    }

    /**
     * ステータス効果を更新する.
     * @param inBuffData 付与されている状態異常
     */
    public void updateEffectStatus (BuffMaster inBuffData) {
    
        // Each case adds a buff effect computed from the current combined stat; the MAXHP case
        // leaves hp itself unchanged.
        switch (inBuffData.status) {
            
            case Param.StatusId.MAXHP:
                effectMaxHp += inBuffData.getEffect (maxHp);
                break;
            
            case Param.StatusId.ATK:
                effectAtk += inBuffData.getEffect (atk);
                break;
            
            case Param.StatusId.DEF:
                effectDef += inBuffData.getEffect (def);
                break;
            
            case Param.StatusId.MOVE:
                effectMove += inBuffData.getEffect (move);
                break;
            
            case Param.StatusId.ASPD:
                effectAspd += inBuffData.getEffect (aspd);
                break;
            
            case Param.StatusId.RANGE:
                effectRange += inBuffData.getEffect (range);
                break;
        }
    }
    #endregion
    
    #region LevelUP.
    /// <summary>
    /// Unlike receiveDamage, this credits the kill to the defeated unit's own counters and rolls no
    /// item drop.
    /// </summary>
    public void BombKill () {
        // 爆弾でやられたら
        // 死亡する
        setState (Param.CharaState.DEFEATED);
        
        // お金の増加
        UserData.cost += getCost;
        UserData.score += getScore;

        // キル数増加
        destroyNum ++;
        destroyTotalNum ++;
    }
    #endregion
}
