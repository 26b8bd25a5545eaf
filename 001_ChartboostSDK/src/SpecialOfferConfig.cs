/*
 * Plain data for one special offer, with a shared Invalid value whose strings are empty and whose
 * color is white.
 */
using System.Collections.Generic;
using UnityEngine;

public struct SpecialOfferConfig
{
   /// <summary>
   /// Copies of Invalid share the one Placements list, so adding to it through any copy changes
   /// Invalid too.
   /// </summary>
   public static SpecialOfferConfig Invalid = new SpecialOfferConfig {
      SpecialOfferId = string.Empty,
      Title = string.Empty,
      Description = string.Empty,
      PictureURL = string.Empty,
      ProductId = string.Empty,
      Placements = new List<string>(),
      Color = Color.white
   };

   public string SpecialOfferId;
   public string Title;
   public string Description;
   public string PictureURL;
   public string ProductId;
   public List<string> Placements;
   public int LevelRequiredMin;
   public int LevelRequiredMax;
   public Scheduling Scheduling;
   public float Duration;
   public int Weight;
   public bool ShowOnlyOnce;
   public bool ShowInterstitial;
   public Color Color;
}
