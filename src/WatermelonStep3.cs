/*
 * Runs the cream-pouring step. After an intro slide of the machine row, the player taps a machine
 * to lower it, then pulls its handle to pour that flavour onto the ice cream. Start sets up every
 * machine from the children of machineRoot, and the mask blocks input whenever an animation must
 * finish first. _nowDown and _nowIndex track the one lowered machine, which ContentMove,
 * OnBeginDrag and the pour all raise again. The chosen flavour is passed on as a 1-based
 * creamIndex for the next step.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WatermelonStep3 : MonoBehaviour {
	public Watermelon watermelonScript;
	public Transform machineRoot,content,mask;
	public Transform btnNext;
	public DynamicAsset cream;
	public Particle2DUGUI particle;

	Transform _nowDown;
	int _nowIndex;
	/// <summary>
	/// These arrays hold 12 slots, so machineRoot may have at most 12 children. Each machine's
	/// child 0 is its handle and child 1 is its cream stream.
	/// </summary>
	DynamicAsset[] machine = new DynamicAsset[12];
	DynamicAsset[] handle = new DynamicAsset[12];
	DynamicAsset[] flowCream = new DynamicAsset[12];
	bool[] _machineDown = new bool[12];

	string _imgPathMachine = "SHAKE5015/MakeFoodsScene/Fish/Step7/cream_machine";
	string _imgPathHandle = "SHAKE5015/MakeFoodsScene/Fish/Step7/cream_handle";
	string _imgPathFlowCream = "SHAKE5015/MakeFoodsScene/Fish/Step7/flowcream";
	string _imgPathIcecream = "SHAKE5015/MakeFoodsScene/Fish/Step7/icecream";

	// Use this for initialization
	void Start () {
		AddEvent();
		InitStep3();
		Ener();
	}

	void AddEvent(){
	}

	void InitStep3(){
		MakeFoodsMgr.instnce.bStep = 2;
		MakeFoodsMgr.instnce.mStep = 0;
		for(int i = 0;i < machineRoot.childCount;i++){
			machine[i] = machineRoot.GetChild(i).GetComponent<DynamicAsset>();
			handle[i] = machine[i].transform.GetChild(0).GetComponent<DynamicAsset>();
			flowCream[i] = machine[i].transform.GetChild(1).GetComponent<DynamicAsset>();
			// Image numbers are 1-based, so child 0 loads cream_machine1.png.
			machine[i].url = _imgPathMachine + (i + 1) + ".png";
			handle[i].url = _imgPathHandle + (i + 1) + ".png";
			// The handle ignores taps until MachineDown has finished lowering its machine.
			handle[i].GetComponent<Image>().raycastTarget = false;
			flowCream[i].url = _imgPathFlowCream + (i + 1) + ".png";
			// A Y scale of 0 hides the stream until a pour grows it back to 1.
			flowCream[i].transform.localScale = new Vector3(1,0,1);
			_machineDown[i] = false;
		}
		machineRoot.localPosition = Vector3.zero;
		// The ice cream starts fully transparent, and the pour fades it in.
		cream.GetComponent<Image>().color = new Color(1,1,1,0);
		mask.gameObject.SetActive(true);
		MyUtil.Showobject(btnNext,false);
	}

	void Ener(){
		MyUtil.PlayOnceM("Slide the sight",1);
		MyUtil.PlayOnceM("Wow So many flavors",1);
		// The row slides 980 left over 2 s and back over 1.5 s, and the mask is removed only after
		// both, about 3.5 s in.
		machineRoot.DOLocalMoveX(-980,2).OnComplete(()=>{
			machineRoot.DOLocalMoveX(0,1.5f).OnComplete(()=>{ 
				MyUtil.Showobject(mask,false);
			});
		});
	}

	void ContentMove(int index)
    {
        if (_nowDown != machine[index].transform)
        {
            // On the first tap _nowIndex is 0, so machine 0 is just raised to where it already
            // sits.
            MachineUp(machine[_nowIndex].transform, _nowIndex);
            MachineAnimi(index);
        }
    }

	void MachineAnimi(int index){
		_nowDown = machine[index].transform;
		_nowIndex = index;
		// Each machine lies 266 further along, so index 0 gives 1460, index 5 gives 130 and index
		// 11 gives -1466.
		float xPos = 1460 - index * 266;
		content.DOLocalMoveX(xPos,0.85f);
		MachineDown(_nowDown,index);
	}

	void MachineUp(Transform t,int index){
		_machineDown[index] = false;
		handle[_nowIndex].GetComponent<Image>().raycastTarget = false;
		// A drop still running is stopped, so it cannot mark this machine down afterwards.
		t.DOKill();
		t.DOLocalMoveY(0,0.85f);
	}
	void MachineDown(Transform t,int index){
		// The handle becomes tappable only once the drop ends, so it cannot be pulled mid-move.
		t.DOLocalMoveY(-55,0.85f).OnComplete(()=>{
			_machineDown[index] = true;
			handle[index].GetComponent<Image>().raycastTarget = true;
		});
	}

	void HandControl(int index)
    {
        mask.gameObject.SetActive(true);
        MyUtil.Showobject(btnNext, false);

        // The handle is flipped upside down for as long as the pour lasts.
        handle[index].transform.localScale = new Vector3(1, -1, 1);
        cream.url = _imgPathIcecream + (index + 1) + ".png";
        Tweener tw = flowCream[index].transform.DOScaleY(1, 0.85f);
        tw.OnStart(() =>
        {
            MyUtil.PlayOnceM("Pouring sauce", 0, 1);
			// The fade starts together with the stream tween, so the pour lasts the 3 s fade
			// before everything resets.
			cream.GetComponent<Image>().DOFade(1,3).OnComplete(() => 
            {
                flowCream[index].transform.localScale = new Vector3(1, 0, 1);
                handle[index].transform.localScale = Vector3.one;
                MachineUp(machine[index].transform, index);
                _nowDown = null;
                mask.gameObject.SetActive(false);
				Finish();
            });
        });
    }

	void Finish(){
		particle.Play();
		MyUtil.Showobject(btnNext,true);
	}

	#region Button Event

	public void OnBeginDrag(){
		if (_nowDown != null) {
			MachineUp (_nowDown, _nowIndex);
			// Clearing it lets the next tap on the same machine lower it again.
			_nowDown = null;
		}
	}

	public void BtnEvent_Machine(int index){
		MyUtil.Log ("点击了机器：" + index);
		ContentMove(index);
		// Stored 1-based to match the image numbers, since step 4 loads icecream plus this value.
		watermelonScript.creamIndex = index + 1;
	}

	public void BtnEvent_Handle(int index){
		MyUtil.Log ("点击了操作杆：" + index);
		HandControl(index);
		MyUtil.PlayOnceM("Hit",0,1);
	}
	public void BtnEvent_Next(){
		MyUtil.Showobject(watermelonScript.steps[2].transform,false);
		MyUtil.Showobject(watermelonScript.steps[3].transform,true);
		// Stops every running tween, not only the ones this step started.
		DOTween.KillAll();
	}
	#endregion
}
