/*
 * Gathers the eighteen armour pieces of a knight and its horse, saves and restores their
 * thicknesses as a SavedSettings value, and passes UI subscription and input setup on to each
 * piece. Awake stores a snapshot of the starting thicknesses, which ReloadSnapshot later reapplies
 * through Load. The piece array used by the bulk UI methods is built in Start, so those methods
 * must not run before it.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(CameraController))]
public class KnightHitMesh : MonoBehaviour
{
  public ArmourPiece arms;
  public ArmourPiece boots;
  public ArmourPiece back;
  public ArmourPiece chest;
  public ArmourPiece gloves;
  public ArmourPiece helmet;
  public ArmourPiece gear;
  public ArmourPiece legs;
  public ArmourPiece shoulders;
  public ArmourPiece horse;
  public ArmourPiece horseBack;
  public ArmourPiece blanket;
  public ArmourPiece horseChest;
  public ArmourPiece harness;
  public ArmourPiece mask;
  public ArmourPiece neck;
  public ArmourPiece saddle;
  public ArmourPiece stirups;

  ArmourPiece[] armourPieces;


  [System.Serializable]
  public class SavedSettings
  {
    public float arms;
    public float boots;
    public float back;
    public float chest;
    public float gloves;
    public float helmet;
    public float gear;
    public float legs;
    public float shoulders;
    public float horse;
    public float horseBack;
    public float blanket;
    public float horseChest;
    public float harness;
    public float mask;
    public float neck;
    public float saddle;
    public float stirups;
  }

  SavedSettings snapshot;

  void Awake()
  {
    // Taken in Awake, before this object's Start, so it records the thicknesses the pieces hold
    // when this object wakes.
    snapshot = Save();
  }

  void Start()
  {
    armourPieces = new ArmourPiece[]{
      arms,
      boots,
      back,
      chest,
      gloves,
      helmet,
      gear,
      legs,
      shoulders,
      horse,
      horseBack,
      blanket,
      horseChest,
      harness,
      mask,
      neck,
      saddle,
      stirups,
    };
  }



  /// <summary>
  /// Copies current thickness of each piece into a new settings object.
  /// </summary>
  public SavedSettings Save()
  {
    // The floats are copied by value, so later thickness changes leave the returned object
    // unchanged.
    return new SavedSettings
    {
      arms = this.arms.thickness,
      boots = this.boots.thickness,
      back = this.back.thickness,
      chest = this.chest.thickness,
      gloves = this.gloves.thickness,
      helmet = this.helmet.thickness,
      gear = this.gear.thickness,
      legs = this.legs.thickness,
      shoulders = this.shoulders.thickness,
      horse = this.horse.thickness,
      horseBack = this.horseBack.thickness,
      blanket = this.blanket.thickness,
      horseChest = this.horseChest.thickness,
      harness = this.harness.thickness,
      mask = this.mask.thickness,
      neck = this.neck.thickness,
      saddle = this.saddle.thickness,
      stirups = this.stirups.thickness,
    };
  }

  /// <summary>
  /// Each value goes through the piece's SetArmourThickness, one piece at a time in declaration
  /// order.
  /// </summary>
  public void Load(SavedSettings saved)
  {
    this.arms.SetArmourThickness(saved.arms);
    this.boots.SetArmourThickness(saved.boots);
    this.back.SetArmourThickness(saved.back);
    this.chest.SetArmourThickness(saved.chest);
    this.gloves.SetArmourThickness(saved.gloves);
    this.helmet.SetArmourThickness(saved.helmet);
    this.gear.SetArmourThickness(saved.gear);
    this.legs.SetArmourThickness(saved.legs);
    this.shoulders.SetArmourThickness(saved.shoulders);
    this.horse.SetArmourThickness(saved.horse);
    this.horseBack.SetArmourThickness(saved.horseBack);
    this.blanket.SetArmourThickness(saved.blanket);
    this.horseChest.SetArmourThickness(saved.horseChest);
    this.harness.SetArmourThickness(saved.harness);
    this.mask.SetArmourThickness(saved.mask);
    this.neck.SetArmourThickness(saved.neck);
    this.saddle.SetArmourThickness(saved.saddle);
    this.stirups.SetArmourThickness(saved.stirups);
  }

  public void ReloadSnapshot()
  {
    Load(snapshot);
  }

  public void SubscribeAllUI()
  {
    // Depends on the array built in Start; before Start it is null.
    foreach (var piece in armourPieces)
    {
      piece.SubscribeUI();
    }
  }

  public void UnsubscribeAllUI()
  {
    foreach (var piece in armourPieces)
    {
      piece.UnsubscribeUI();
    }
  }

  public void InitializeInputs()
  {
      foreach (var piece in armourPieces)
    {
      piece.InitializeInputValue();
    }
  }
}
