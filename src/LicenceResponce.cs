/*
 * JSON shape of a licence server reply; JsonUtility fills the fields whose names match the JSON
 * keys.
 */
using System;
using UnityEngine;

[Serializable]
public class LicenceResponce
{
  public string code;
  public string message;
  public string activation_code;
  public string scheme_id;
  public string scheme_title;
  public string license_expires;
  public string next_check;
}
