/*
 * Finds the head, hair, torso, leg and shoe objects under one of two rigged avatar hierarchies by
 * fixed transform paths and files each into a category dictionary keyed by the object's own name.
 * GrabAvatarParts must run before the getters return anything; a gender code of 1 reads the male
 * rig and every other value reads the female rig. The isInit latch makes the lookup happen at most
 * once per component, so a later call with a different gender changes nothing. The getters expose
 * the live dictionaries, not copies, as non-generic IDictionary, so callers see exactly what
 * GrabAvatarParts added.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;

/// <summary>
/// Attach to a scene object and assign both rig roots in the inspector before GrabAvatarParts is
/// called; only the rig picked by the gender code is ever read.
/// </summary>
public class AvatarPartsGrabber : MonoBehaviour
{

	/// <summary>
	/// Set true only after every lookup in GrabAvatarParts has succeeded, and never reset here, so
	/// the dictionaries are filled at most once.
	/// </summary>
	private bool isInit = false;

	/// <summary>
	/// Roots of the two rigs; the male rig is searched only when tGender is 1, the female rig for
	/// any other value.
	/// </summary>
	public GameObject avatarMaleRIG;
	public GameObject avatarFemaleRIG;

	/// <summary>
	/// Eye, eyelid, teeth and body references are overwritten by GrabAvatarParts from whichever rig
	/// it reads, so any inspector value is replaced.
	/// </summary>
	public GameObject avtrEyeL;
	public GameObject avtrEyeR;
	public GameObject avtrTeeth;
	public GameObject avtrEyeCloseL;
	public GameObject avtrEyeLasheL;
	public GameObject avtrEyeLasheCloseL;
	public GameObject avtrEyeCloseR;
	public GameObject avtrEyeLasheR;
	public GameObject avtrEyeLasheCloseR;
	public GameObject myBody;

	/// <summary>
	/// Male part references are assigned only in the male branch; after a female lookup they keep
	/// their inspector values or stay null.
	/// </summary>
	public GameObject maleHead_1;
	public GameObject maleHead_1_angry;
	public GameObject maleHead_1_laugh;
	public GameObject maleHead_1_sad;
	public GameObject maleHead_1_smile;
	public GameObject maleHairShort_1;
	public GameObject maleHairShort_2;
	public GameObject maleHairShort_3;
	public GameObject maleHairShort_4;
	public GameObject maleTshirt_1;
	public GameObject maleTshirt_2;
	public GameObject maleShirt_1;
	public GameObject maleShirt_2;
	public GameObject maleSweatshirt_1;
	public GameObject maleSweatshirt_2;
	public GameObject malePullover_1;
	public GameObject malePullover_2;
	public GameObject malePullover_3;
	public GameObject maleLegsLong_1;
	public GameObject maleLegsLong_2;
	public GameObject maleLegsShort_1;
	public GameObject maleLegsShort_2;
	public GameObject maleLegsShort_3;
	public GameObject maleShoes_1_L;
	public GameObject maleShoes_1_R;
	/// <summary>
	/// Female part references are assigned only in the female branch, so after a male lookup they
	/// keep their inspector values or stay null.
	/// </summary>
	public GameObject femaleHead_1;
	public GameObject femaleHead_1_angry;
	public GameObject femaleHead_1_laugh;
	public GameObject femaleHead_1_sad;
	public GameObject femaleHead_1_smile;
	public GameObject femaleHairLong_1;
	public GameObject femaleHairLong_2;
	public GameObject femaleHairLong_3;
	public GameObject femaleTshirt_1;
	public GameObject femaleTshirt_2;
	public GameObject femaleSweatshirt_1;
	public GameObject femaleSweatshirt_2;
	public GameObject femalePullover_1;
	public GameObject femaleLegsLong_1;
	public GameObject femaleLegsLong_2;
	public GameObject femaleLegsLong_3;
	public GameObject femaleLegsShort_1;
	public GameObject femaleLegsShort_2;
	public GameObject femaleLegsShort_3;
	public GameObject femaleShoes_1_L;
	public GameObject femaleShoes_1_R;
	public GameObject femaleShoes_2_L;
	public GameObject femaleShoes_2_R;
	public GameObject femaleShoes_3_L;
	public GameObject femaleShoes_3_R;
	public GameObject femaleShoes_4_L;
	public GameObject femaleShoes_4_R;
	/// <summary>
	/// Both rigs use the same keys, such as "tshirt_1", so each dictionary can hold parts from only
	/// one rig; the isInit latch prevents a second fill, where Dictionary.Add would throw on the
	/// repeated key.
	/// </summary>
	public Dictionary<string, GameObject> myAvatarHeads = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarHairShort = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarHairLong = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarHairWear = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarLegsLong = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarLegsShort = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarShoes = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarTshirts = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarShirts = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarSweatshirts = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> myAvatarPullovers = new Dictionary<string, GameObject>();
	/// <summary>
	/// Each lookup chains Transform.Find(path).gameObject, so a missing child throws
	/// NullReferenceException midway, leaving some dictionaries partly filled and isInit false; a
	/// retry would then throw on the first key already added.
	/// </summary>
	public void GrabAvatarParts (int tGender)
	{
		if (!this.isInit) {
			// Only the exact value 1 selects the male rig; 0, 2 or -1 all fall through to the
			// female branch.
			if (tGender == 1) {
				// The body lives under the mesh group Avatar_MALE, while eyes, eyelids, teeth and
				// heads sit under the head joint of the skeleton chain MAIN_CTRL/.../jointHEAD, so
				// as children they move with that bone.
				this.myBody = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gBody/body").gameObject;
				this.avtrEyeL = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eye_L").gameObject;
				this.avtrEyeR = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eye_R").gameObject;
				// Teeth are found under gHeads beside the head models, not under gEyes.
				this.avtrTeeth = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/teeth").gameObject;
				this.avtrEyeCloseL = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_L/eye_Close_L").gameObject;
				this.avtrEyeLasheL = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_L/eyeLashe_L").gameObject;
				this.avtrEyeLasheCloseL = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_L/eyeLashe_LClose").gameObject;
				this.avtrEyeCloseR = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_R/eye_Close_R").gameObject;
				this.avtrEyeLasheR = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_R/eyeLashe_R").gameObject;
				this.avtrEyeLasheCloseR = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_R/eyeLashe_RClose").gameObject;
				// One head model per expression: a neutral base plus angry, laugh, sad and smile
				// variants, all siblings under gHeads.
				this.maleHead_1 = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1").gameObject;
				this.maleHead_1_angry = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1_angry").gameObject;
				this.maleHead_1_laugh = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1_laugh").gameObject;
				this.maleHead_1_sad = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1_sad").gameObject;
				this.maleHead_1_smile = this.avatarMaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1_smile").gameObject;
				// Head keys are the last path segment, so a caller can look up an expression by
				// the same child name used in the hierarchy.
				this.myAvatarHeads.Add ("headModel_1", this.maleHead_1);
				this.myAvatarHeads.Add ("headModel_1_angry", this.maleHead_1_angry);
				this.myAvatarHeads.Add ("headModel_1_laugh", this.maleHead_1_laugh);
				this.myAvatarHeads.Add ("headModel_1_sad", this.maleHead_1_sad);
				this.myAvatarHeads.Add ("headModel_1_smile", this.maleHead_1_smile);
				// From here each part follows a find-then-add pair, so a failed Find stops before
				// its key is added.
				this.maleHairShort_1 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gHair/gShortHair/shortHair_1").gameObject;
				this.myAvatarHairShort.Add ("shortHair_1", this.maleHairShort_1);
				this.maleHairShort_2 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gHair/gShortHair/shortHair_2").gameObject;
				this.myAvatarHairShort.Add ("shortHair_2", this.maleHairShort_2);
				this.maleHairShort_3 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gHair/gShortHair/shortHair_3").gameObject;
				this.myAvatarHairShort.Add ("shortHair_3", this.maleHairShort_3);
				this.maleHairShort_4 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gHair/gShortHair/shortHair_4").gameObject;
				this.myAvatarHairShort.Add ("shortHair_4", this.maleHairShort_4);
				this.maleTshirt_1 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gTshirts/tshirt_1").gameObject;
				this.myAvatarTshirts.Add ("tshirt_1", this.maleTshirt_1);
				this.maleTshirt_2 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gTshirts/tshirt_2").gameObject;
				this.myAvatarTshirts.Add ("tshirt_2", this.maleTshirt_2);
				this.maleShirt_1 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gShirts/shirt_1").gameObject;
				this.myAvatarShirts.Add ("shirt_1", this.maleShirt_1);
				this.maleShirt_2 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gShirts/shirt_2").gameObject;
				this.myAvatarShirts.Add ("shirt_2", this.maleShirt_2);
				this.maleSweatshirt_1 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gSweatshirts/sweatshirt_1").gameObject;
				this.myAvatarSweatshirts.Add ("sweatshirt_1", this.maleSweatshirt_1);
				this.maleSweatshirt_2 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gSweatshirts/sweatshirt_2").gameObject;
				this.myAvatarSweatshirts.Add ("sweatshirt_2", this.maleSweatshirt_2);
				this.malePullover_1 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gPullovers/pullover_1").gameObject;
				this.myAvatarPullovers.Add ("pullover_1", this.malePullover_1);
				this.malePullover_2 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gPullovers/pullover_2").gameObject;
				this.myAvatarPullovers.Add ("pullover_2", this.malePullover_2);
				this.malePullover_3 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gTorso/gPullovers/pullover_3").gameObject;
				this.myAvatarPullovers.Add ("pullover_3", this.malePullover_3);
				this.maleLegsLong_1 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gLegs/gLegsLong/legsLong_1").gameObject;
				this.myAvatarLegsLong.Add ("legsLong_1", this.maleLegsLong_1);
				this.maleLegsLong_2 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gLegs/gLegsLong/legsLong_2").gameObject;
				this.myAvatarLegsLong.Add ("legsLong_2", this.maleLegsLong_2);
				this.maleLegsShort_1 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gLegs/gLegsShort/legsShort_1").gameObject;
				this.myAvatarLegsShort.Add ("legsShort_1", this.maleLegsShort_1);
				this.maleLegsShort_2 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gLegs/gLegsShort/legsShort_2").gameObject;
				this.myAvatarLegsShort.Add ("legsShort_2", this.maleLegsShort_2);
				this.maleLegsShort_3 = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gLegs/gLegsShort/legsShort_3").gameObject;
				this.myAvatarLegsShort.Add ("legsShort_3", this.maleLegsShort_3);
				// Shoes are stored as separate left and right entries, so one pair takes two keys;
				// the male rig has a single pair, shoe_1_L and shoe_1_R.
				this.maleShoes_1_L = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gShoes/shoes_1/shoe_1_L").gameObject;
				this.myAvatarShoes.Add ("shoe_1_L", this.maleShoes_1_L);
				this.maleShoes_1_R = this.avatarMaleRIG.transform.Find ("Avatar_MALE/gShoes/shoes_1/shoe_1_R").gameObject;
				this.myAvatarShoes.Add ("shoe_1_R", this.maleShoes_1_R);
			} else {
				// The female branch mirrors the male one under Avatar_FEMALE, but with long hair
				// in place of short, no shirts, one pullover, three long leg parts and four shoe
				// pairs. After it, myAvatarHairShort and myAvatarShirts stay empty, and after the
				// male branch myAvatarHairLong stays empty.
				this.myBody = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gBody/body").gameObject;
				this.avtrEyeL = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eye_L").gameObject;
				this.avtrEyeR = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eye_R").gameObject;
				this.avtrTeeth = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/teeth").gameObject;
				this.avtrEyeCloseL = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_L/eye_Close_L").gameObject;
				this.avtrEyeLasheL = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_L/eyeLashe_L").gameObject;
				this.avtrEyeLasheCloseL = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_L/eyeLashe_LClose").gameObject;
				this.avtrEyeCloseR = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_R/eye_Close_R").gameObject;
				this.avtrEyeLasheR = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_R/eyeLashe_R").gameObject;
				this.avtrEyeLasheCloseR = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gEyes/eyeClose_R/eyeLashe_RClose").gameObject;
				this.femaleHead_1 = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1").gameObject;
				this.femaleHead_1_angry = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1_angry").gameObject;
				this.femaleHead_1_laugh = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1_laugh").gameObject;
				this.femaleHead_1_sad = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1_sad").gameObject;
				this.femaleHead_1_smile = this.avatarFemaleRIG.transform.Find ("MAIN_CTRL/HIPS_CTRL/jointROOT/jointSPINE1/jointSPINE2/jointSPINE3/jointNECK/jointHEAD/gHead/gHeads/headModel_1_smile").gameObject;
				this.myAvatarHeads.Add ("headModel_1", this.femaleHead_1);
				this.myAvatarHeads.Add ("headModel_1_angry", this.femaleHead_1_angry);
				this.myAvatarHeads.Add ("headModel_1_laugh", this.femaleHead_1_laugh);
				this.myAvatarHeads.Add ("headModel_1_sad", this.femaleHead_1_sad);
				this.myAvatarHeads.Add ("headModel_1_smile", this.femaleHead_1_smile);
				// Long hair goes into myAvatarHairLong; short hair is never looked up on the
				// female rig.
				this.femaleHairLong_1 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gHair/gLongHair/longHair_1").gameObject;
				this.myAvatarHairLong.Add ("longHair_1", this.femaleHairLong_1);
				this.femaleHairLong_2 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gHair/gLongHair/longHair_2").gameObject;
				this.myAvatarHairLong.Add ("longHair_2", this.femaleHairLong_2);
				this.femaleHairLong_3 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gHair/gLongHair/longHair_3").gameObject;
				this.myAvatarHairLong.Add ("longHair_3", this.femaleHairLong_3);
				this.femaleTshirt_1 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gTorso/gTshirts/tshirt_1").gameObject;
				this.myAvatarTshirts.Add ("tshirt_1", this.femaleTshirt_1);
				this.femaleTshirt_2 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gTorso/gTshirts/tshirt_2").gameObject;
				this.myAvatarTshirts.Add ("tshirt_2", this.femaleTshirt_2);
				this.femaleSweatshirt_1 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gTorso/gSweatshirts/sweatshirt_1").gameObject;
				this.myAvatarSweatshirts.Add ("sweatshirt_1", this.femaleSweatshirt_1);
				this.femaleSweatshirt_2 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gTorso/gSweatshirts/sweatshirt_2").gameObject;
				this.myAvatarSweatshirts.Add ("sweatshirt_2", this.femaleSweatshirt_2);
				this.femalePullover_1 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gTorso/gPullovers/pullover_1").gameObject;
				this.myAvatarPullovers.Add ("pullover_1", this.femalePullover_1);
				this.femaleLegsLong_1 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gLegs/gLegsLong/legsLong_1").gameObject;
				this.myAvatarLegsLong.Add ("legsLong_1", this.femaleLegsLong_1);
				this.femaleLegsLong_2 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gLegs/gLegsLong/legsLong_2").gameObject;
				this.myAvatarLegsLong.Add ("legsLong_2", this.femaleLegsLong_2);
				this.femaleLegsLong_3 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gLegs/gLegsLong/legsLong_3").gameObject;
				this.myAvatarLegsLong.Add ("legsLong_3", this.femaleLegsLong_3);
				this.femaleLegsShort_1 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gLegs/gLegsShort/legsShort_1").gameObject;
				this.myAvatarLegsShort.Add ("legsShort_1", this.femaleLegsShort_1);
				this.femaleLegsShort_2 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gLegs/gLegsShort/legsShort_2").gameObject;
				this.myAvatarLegsShort.Add ("legsShort_2", this.femaleLegsShort_2);
				this.femaleLegsShort_3 = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gLegs/gLegsShort/legsShort_3").gameObject;
				this.myAvatarLegsShort.Add ("legsShort_3", this.femaleLegsShort_3);
				// Four pairs give eight shoe entries, shoe_1_L through shoe_4_R.
				this.femaleShoes_1_L = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gShoes/shoes_1/shoe_1_L").gameObject;
				this.myAvatarShoes.Add ("shoe_1_L", this.femaleShoes_1_L);
				this.femaleShoes_1_R = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gShoes/shoes_1/shoe_1_R").gameObject;
				this.myAvatarShoes.Add ("shoe_1_R", this.femaleShoes_1_R);
				this.femaleShoes_2_L = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gShoes/shoes_2/shoe_2_L").gameObject;
				this.myAvatarShoes.Add ("shoe_2_L", this.femaleShoes_2_L);
				this.femaleShoes_2_R = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gShoes/shoes_2/shoe_2_R").gameObject;
				this.myAvatarShoes.Add ("shoe_2_R", this.femaleShoes_2_R);
				this.femaleShoes_3_L = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gShoes/shoes_3/shoe_3_L").gameObject;
				this.myAvatarShoes.Add ("shoe_3_L", this.femaleShoes_3_L);
				this.femaleShoes_3_R = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gShoes/shoes_3/shoe_3_R").gameObject;
				this.myAvatarShoes.Add ("shoe_3_R", this.femaleShoes_3_R);
				this.femaleShoes_4_L = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gShoes/shoes_4/shoe_4_L").gameObject;
				this.myAvatarShoes.Add ("shoe_4_L", this.femaleShoes_4_L);
				this.femaleShoes_4_R = this.avatarFemaleRIG.transform.Find ("Avatar_FEMALE/gShoes/shoes_4/shoe_4_R").gameObject;
				this.myAvatarShoes.Add ("shoe_4_R", this.femaleShoes_4_R);
			}
			// Reached only if no lookup threw, so a true latch means the chosen rig's dictionaries
			// are fully populated.
			this.isInit = true;
		}
	}

	/// <summary>
	/// Each getter returns the field itself, so a caller that adds or removes entries changes what
	/// every later caller sees.
	/// </summary>
	public IDictionary GetHeads ()
	{
		return this.myAvatarHeads;
	}

	public IDictionary GetHairShort ()
	{
		return this.myAvatarHairShort;
	}

	public IDictionary GetHairLong ()
	{
		return this.myAvatarHairLong;
	}

	/// <summary>
	/// This class adds no entries to myAvatarHairWear, so this returns whatever other code has put
	/// there.
	/// </summary>
	public IDictionary GetHairWear ()
	{
		return this.myAvatarHairWear;
	}

	public IDictionary GetTshirts ()
	{
		return this.myAvatarTshirts;
	}

	public IDictionary GetShirts ()
	{
		return this.myAvatarShirts;
	}

	public IDictionary GetSweatshirts ()
	{
		return this.myAvatarSweatshirts;
	}

	public IDictionary GetPullovers ()
	{
		return this.myAvatarPullovers;
	}

	public IDictionary GetLegsShort ()
	{
		return this.myAvatarLegsShort;
	}

	public IDictionary GetLegsLong ()
	{
		return this.myAvatarLegsLong;
	}

	/// <summary>
	/// Returns left and right shoes as separate entries, for example two for the male rig and eight
	/// for the female.
	/// </summary>
	public IDictionary GetShoes ()
	{
		return this.myAvatarShoes;
	}
}
