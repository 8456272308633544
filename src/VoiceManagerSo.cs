/*
 * An asset, created from the Create menu under Managers/VoiceManager, that stores voice clips for
 * Russian, Ukrainian and French, with one field per cue and language.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "VoiceContainer", menuName = "Managers/VoiceManager")]
public class VoiceManagerSO : ScriptableObject
{
    // Russian
    public AudioClip r_Charge;
    public AudioClip r_DeadOfficer;
    public AudioClip r_Fire;
    public AudioClip r_GoBackOfficer;
    /// <summary>
    /// An array here, while u_GoBack is a single clip, so code reading this cue must handle both
    /// shapes per language.
    /// </summary>
    public AudioClip[] r_GoBack;
    public AudioClip r_Ready;
    public AudioClip[] r_StartOfficer;
    public AudioClip[] r_Start;
    public AudioClip[] r_Surrender;
    public AudioClip[] r_Battle;
    public AudioClip r_HoldPos;

    // Ukrainian
    [Header("Украинская озвучка")]
    public AudioClip u_Charge;
    public AudioClip u_DeadOfficer;
    public AudioClip u_Fire;
    public AudioClip u_GoBackOfficer;
    public AudioClip u_GoBack;
    public AudioClip u_Ready;
    public AudioClip[] u_StartOfficer;
    public AudioClip[] u_Start;
    public AudioClip[] u_Surrender;

    // French
    [Header("Французская озвучка")]
    public AudioClip[] f_Charge;
    public AudioClip[] f_DeadOfficer;
    public AudioClip[] f_Fire;
    public AudioClip f_GoBackOfficer;
    public AudioClip[] f_GoBack;
    public AudioClip[] f_Ready;
    public AudioClip[] f_StartOfficer;
    public AudioClip[] f_Start;
    public AudioClip[] f_Surrender;
    /// <summary>
    /// Battle and HoldPos exist only for Russian and French.
    /// </summary>
    public AudioClip[] f_Battle;
    public AudioClip f_HoldPos;


}
