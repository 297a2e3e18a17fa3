/*
 * Simulates a 2D water body as a row of surface nodes driven by a damped spring model, draws it as
 * a strip mesh, and pushes floating rigidbodies with buoyancy and drag. CreateWater builds the
 * node arrays, mesh, colliders and per-segment trigger children. Init only reads the serialized
 * arrays, so CreateWater must have run first. Each FixedUpdate picks the active node range near
 * the camera, applies idle-wave forces, steps the springs, copies heights into the mesh, then
 * applies physics to bodies recorded by the trigger callbacks. Splash, called from WaterDetector,
 * injects velocity at the nearest node.
 */
using UnityEngine;
using System.Collections.Generic;

public class Water : MonoBehaviour
{
	public enum Type
	{
		Animation,
		Interaction
	}
	public enum Shape
	{
		Rectangle,//矩形
		BottomEllipse,//底部椭圆
		RightHalfBottomEllipse,// 右半底部椭圆
		LeftHalfBottomEllipse,// 左半底部椭圆
		TopEllipse // 顶部椭圆
	}

	/// <summary>
	/// 波纹结点的X坐标数组
	/// </summary>
	[HideInInspector]
	public float[] _NodeXs;
	/// <summary>
	/// 波纹结点的Y坐标数组
	/// </summary>
	[HideInInspector]
	public float[] _NodeYs;
	/// <summary>
	/// 波纹渲染顶点数组
	/// </summary>
	[HideInInspector]
	public Vector3[] _Vectors;
	[HideInInspector]
	public float[] _Velocities;
	[HideInInspector]
	public float[] _Accelerations;
	[HideInInspector]
	public float[] _Tops;
	[HideInInspector]
	public float[] _Bottoms;
	[HideInInspector]
	public Vector2[] _ColliderPoints;


	[Tooltip("水体形状")]
	public Shape _Shape = Shape.Rectangle;
	[Tooltip("类型")]
	public Type _Type = Type.Interaction;
	[Tooltip("水体颜色")]
	public Color32 _Color;
	[Tooltip("边框大小")]
	public Vector2 _Size;
	[Tooltip("分段数")]
	public int _EdgeCount;
	[Tooltip("最大活动结点数")]
	public int _MaxActiveNodes = 200;
	[Tooltip("张力系数")]
	public float _Tension = 0.02f;
	[Tooltip("阻尼系数")]
	public float _Damping = 0.04f;
	[Tooltip("传播系数")]
	public float _Spread = 0.05f;
	[Tooltip("浪花粒子比率")]
	public float _SplashRate = 0.1f;
	[Tooltip("速度缩放系数，参考值1")]
	public Vector2 _VelocityScale = Vector2.one;
	[Tooltip("最大承受速度，参考值30")]
	public Vector2 _MaxVelocity = Vector2.one * 30;
	[Tooltip("待机波数")]
	public int _IdleWaveNum;//待机波数
	[Tooltip("待机波度")]
	public float _IdleWaveForce;
	[Tooltip("待机波速")]
	public float _IdleWavesSpeed;//待机波速
	[Tooltip("浪花粒子")]
	public GameObject _Splash;
	[Tooltip("浪花声音")]
	public AudioClip _SplashAudio;
	[Tooltip("落水声音")]
	public AudioClip _IntoWaterAudio;
	[Tooltip("是否使用物理效果")]
	public bool _UsePhysics = true;
	[Tooltip("阻力系数")]
	public float _Drag = 0.4f;
	[Tooltip("角阻力系数")]
	public float _AngularDrag = 0.1f;


	/// <summary>
	/// Magnitude of the 2D gravity, used in the buoyancy force.
	/// </summary>
	private float m_Gravity;
	private Transform m_Transform;
	private GameObject[] m_Colliders;
	private Mesh m_Mesh;
	/// <summary>
	/// Node count is always _EdgeCount + 1. m_NodeFrom..m_NodeTo is the half-open index range that
	/// is simulated this step.
	/// </summary>
	private int m_NodeCount;
	private int m_NodeFrom;
	private int m_NodeTo;
	/// <summary>
	/// Camera x range, in local space, outside which no node is simulated.
	/// </summary>
	private float m_MinX;
	private float m_MaxX;
	private float m_EdgeUnit;
	private float m_LastWaterAudioTime;
	private float m_IdleWaveCounter;
	/// <summary>
	/// Per-node extra acceleration that IdleWave rebuilds every step.
	/// </summary>
	private float[] m_IdleForces;
	private Transform m_CameraTra;
	/// <summary>
	/// Parallel lists: index i of both refers to the same floating object.
	/// </summary>
	private List<Rigidbody2D> m_Rigidbodies = new List<Rigidbody2D> ();
	private List<FloatingObject> m_FloatingObjects = new List<FloatingObject> ();
	/// <summary>
	/// Starts at -1 so the first idle column always fires.
	/// </summary>
	private int m_LastIdleWaveColumn = -1;



	// Use this for initialization
	void Start ()
	{
		Init ();
	}

	void FixedUpdate ()
	{
		UpdateRange ();
		IdleWave ();
		WaveLaw ();
		UpdateWater ();
		if (_UsePhysics && _Type == Type.Interaction) {
			WaterPhysics ();
		}
	}

	#region 数据初始化
	void Init ()
	{
		m_Gravity = Mathf.Abs (Physics2D.gravity.y);
		m_Transform = transform;
		m_NodeCount = _EdgeCount + 1;
		m_IdleForces = new float[m_NodeCount];
		m_Mesh = GetComponent<MeshFilter> ().sharedMesh;
		m_CameraTra = Camera.main.transform;

		// Needs at least two nodes. Example: 10 edges over width 20 gives nodes at -10, -8 … 10,
		// so m_EdgeUnit is 2. With _MaxActiveNodes 200 the margin is 2*200*0.5 = 200, so m_MinX =
		// -210.
		m_EdgeUnit = _NodeXs [1] - _NodeXs [0];
		m_MinX = _NodeXs [0] - m_EdgeUnit * _MaxActiveNodes * 0.5f;
		m_MaxX = _NodeXs [m_NodeCount - 1] + m_EdgeUnit * _MaxActiveNodes * 0.5f;

	}

	void InitColor ()
	{
		// Bakes _Color into a 1x1 texture so the whole mesh shows one colour through the
		// transparent unlit shader.
		Material material = new Material (Shader.Find ("Unlit/Transparent"));
		//颜色信息存入贴图
		Texture2D texture = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		texture.SetPixel (0, 0, _Color);
		texture.Apply ();
		material.mainTexture = texture;
		renderer.sharedMaterial = material;
	}

	/// <summary>
	/// 达到海浪拍打堡坎的声音和浪花.高速碰撞水面浪花会有明显差异。
	/// </summary>
	/// <param name="xpos">水平位置.</param>
	/// <param name="velocity">速度.</param>
	public void Splash (float xpos, Vector2 velocity)
	{
		if (_Type == Type.Animation) {
			return;
		}
		// Example with default scale 1 and max 30: a vertical hit speed of -40 becomes -4, then is
		// clamped to ±1.5 (5% of 30). The node then gains -1.5*0.8 plus 0.2 of the horizontal
		// speed.
		velocity *= 0.1f;//以降低初始参数
		velocity.x *= _VelocityScale.x;
		velocity.y *= _VelocityScale.y;
		velocity.x = Mathf.Clamp (velocity.x, -_MaxVelocity.x * 0.05f, _MaxVelocity.x * 0.05f);
		velocity.y = Mathf.Clamp (velocity.y, -_MaxVelocity.y * 0.05f, _MaxVelocity.y * 0.05f);
		// Hits outside the node span are ignored entirely, including particles and sound.
		if (xpos >= _NodeXs [0] && xpos <= _NodeXs [_NodeXs.Length - 1]) {//范围检测，只激活特定位置
			xpos -= _NodeXs [0];
			// Maps x to the nearest node. Example: width 20 with 11 nodes, x 3.4 shifts to 13.4,
			// and 10*13.4/20 = 6.7 rounds to node 7.
			int index = Mathf.RoundToInt ((_NodeXs.Length - 1) * (xpos / (_NodeXs [_NodeXs.Length - 1] - _NodeXs [0])));
			_Velocities [index] += velocity.y * 0.8f + Mathf.Abs (velocity.x) * 0.2f;

			if (_Splash && Random.value < _SplashRate) {
				// This single value sets the sound volume (halved), the particle lifetime and the
				// delay before the splash object is destroyed.
				float particles = 0.5f + Mathf.Abs (velocity.x) * 2 + Mathf.Abs (velocity.y) * 4;
				// Limits the splash sound to one per random 0.15–0.3 s gap, and plays it only
				// while the water is visible.
				if (renderer.isVisible && _SplashAudio && _Type == Type.Interaction && Time.time - m_LastWaterAudioTime > Random.Range (0.15f, 0.3f)) {
					GameObject go = new GameObject ("Audio:" + _SplashAudio.name);
					go.transform.parent = transform;
					AudioSource Audio = go.AddComponent<AudioSource> ();
					Audio.clip = _SplashAudio;
					Audio.volume = particles * 0.5f;
					Audio.Play ();
					Destroy (go, _SplashAudio.length);
					m_LastWaterAudioTime = Time.time;
				}

				Vector3 pos = transform.TransformPoint (new Vector3 (_NodeXs [index], _NodeYs [index] - 0.5f, 0));
				// Tilts the spray by horizontal speed. For example, vx 1 gives 45 - 90 = -45
				// degrees, and the tilt is capped at ±75 before the offset.
				float angleX = Mathf.Clamp (velocity.x * 45, -75, 75) - 90;
				Quaternion quaternion = Quaternion.Euler (new Vector3 (angleX, 90, -90));
				GameObject splash = (GameObject)Instantiate (_Splash, pos, quaternion);
				splash.transform.parent = transform;

				ParticleSystem particle = splash.GetComponent<ParticleSystem> ();
				particle.startColor = _Color;
				particle.startSpeed = 5 + Mathf.Pow (Mathf.Abs (velocity.y * 2.5f) + 1, 2);//水珠运动速度
				particle.startLifetime = particles;//结合速度大致确定粒子飞溅范围，防超出范围太多
				particle.renderer.sortingLayerName = renderer.sortingLayerName;
				particle.renderer.sortingOrder = renderer.sortingOrder;
				particle.Play ();
				Destroy (splash, particles);
			}
		}
	}
	#endregion

	#region 水域刷新
	public void CreateWater ()
	{
		InitColor ();

		#region 初始化
		// Rebuilds everything from _Size and _EdgeCount, first removing the old trigger children.
		m_NodeCount = _EdgeCount + 1;
		m_IdleForces = new float[m_NodeCount];
		m_CameraTra = Camera.main.transform;
		DestroyColliders ();
		float left = -_Size.x * 0.5f;
		float wide = _Size.x;
		float top = _Size.y * 0.5f;
		float bottom = -_Size.y * 0.5f;

		_NodeXs = new float[m_NodeCount];
		_NodeYs = new float[m_NodeCount];
		_Velocities = new float[m_NodeCount];
		_Accelerations = new float[m_NodeCount];
		_Tops = new float[m_NodeCount];
		_Bottoms = new float[m_NodeCount];
		m_Colliders = new GameObject[_EdgeCount];

		for (int i = 0; i < m_NodeCount; i++) {
			// Nodes are spaced evenly from the left edge to the right edge of _Size.
			_NodeXs [i] = left + wide * i / _EdgeCount;
			_Accelerations [i] = 0;
			_Velocities [i] = 0;
		}
		m_EdgeUnit = _NodeXs [1] - _NodeXs [0];
		m_MinX = _NodeXs [0] - m_EdgeUnit * _MaxActiveNodes * 0.5f;
		m_MaxX = _NodeXs [m_NodeCount - 1] + m_EdgeUnit * _MaxActiveNodes * 0.5f;
		m_NodeFrom = 0;
		// The whole range stays active until UpdateRange narrows it.
		m_NodeTo = m_NodeCount;

		Mesh mesh = new Mesh ();
		_Vectors = new Vector3[m_NodeCount * 2];
		float unit = 1.0f / _EdgeCount;//uv的单位长度
		Vector2[] uv = new Vector2[m_NodeCount * 2];
		// Each segment has two triangles of three indices.
		int[] tris = new int[_EdgeCount * 2 * 3];//网格三角形索引
		BoxCollider2D collider = GetComponent<BoxCollider2D> ();
		if (!collider) {
			collider = gameObject.AddComponent<BoxCollider2D> ();
		}
		collider.isTrigger = true;
		PolygonCollider2D convex = GetComponent<PolygonCollider2D> ();
		if (!convex) {
			convex = gameObject.AddComponent<PolygonCollider2D> ();
		}
		convex.isTrigger = true;
		switch (_Shape) {
		case Shape.Rectangle:
			for (int i = 0; i < m_NodeCount; i++) {
				_Bottoms [i] = bottom;
				_Tops [i] = top;
				_NodeYs [i] = _Tops [i];
			}
			collider.size = _Size;
			collider.center = Vector2.zero;
			break;
		// The bottom follows a half ellipse: a is half the width, b is the height, and it hangs
		// below the top. Example: size (20,4) at x 0 gives y -4, so the bottom is 2-4 = -2. At x
		// ±10 the bottom meets the top.
		case Shape.BottomEllipse:
			float a = wide / 2;
			float b = _Size.y;
			for (int i = 0; i < m_NodeCount; i++) {
				float x = wide * i / _EdgeCount - 0.5f * wide;
				float y = -Mathf.Sqrt (Mathf.Pow (b, 2) - Mathf.Pow (x * b / a, 2));
				float _bottom = top + y;
				_Bottoms [i] = _bottom;
				_Tops [i] = top;
				_NodeYs [i] = _Tops [i];
			}
			collider.size = _Size;
			collider.center = Vector2.zero;
			break;
		// x runs from 0 to the full width, so the deepest point is at the left node and the bottom
		// rises to the top at the right.
		case Shape.RightHalfBottomEllipse:
			float c = wide;//右半底部a
			float d = _Size.y;
			for (int i = 0; i < m_NodeCount; i++) {
				float x = wide * i / _EdgeCount;//x轴坐标位置
				float y = -Mathf.Sqrt (Mathf.Pow (d, 2) - Mathf.Pow (x * d / c, 2));
				float _bottom = top + y;
				_Bottoms [i] = _bottom;
				_Tops [i] = top;
				_NodeYs [i] = _Tops [i];
			}
			collider.size = _Size;
			collider.center = Vector2.zero;
			break;
		// x runs from -width to 0, which mirrors the right half: deepest at the right node, rising
		// to the top at the left.
		case Shape.LeftHalfBottomEllipse:
			float e = wide;//左半底部a
			float f = _Size.y;
			for (int i = 0; i < m_NodeCount; i++) {
				float x = wide * i / _EdgeCount - wide;
				float y = -Mathf.Sqrt (Mathf.Pow (f, 2) - Mathf.Pow (x * f / e, 2));
				float _bottom = top + y;
				_Bottoms [i] = _bottom;
				_Tops [i] = top;
				_NodeYs [i] = _Tops [i];
			}
			collider.size = _Size;
			collider.center = Vector2.zero;
			break;
		// The bottom is flat and the surface arches over it, so at both ends the top equals the
		// bottom. The polygon collider follows the surface points, and the box collider size is
		// left unchanged.
		case Shape.TopEllipse:
			float _a = wide / 2;
			float _b = _Size.y;
			for (int i = 0; i < m_NodeCount; i++) {
				float x = wide * i / _EdgeCount - 0.5f * wide;
				float y = Mathf.Sqrt (Mathf.Pow (_b, 2) - Mathf.Pow (x * _b / _a, 2));
				_Bottoms [i] = bottom;
				float _top = _Bottoms [i] + y;
				_Tops [i] = _top;
				_NodeYs [i] = _Tops [i];
			}
			_ColliderPoints = new Vector2[m_NodeCount];
			for (int i = 0; i < m_NodeCount; i++) {
				_ColliderPoints [i].x = _NodeXs [i];
				_ColliderPoints [i].y = _NodeYs [i];
			}
			convex.points = _ColliderPoints;
			break;
		}
		/// 上下边界顶点Pos;配置uv
		for (int i = 0; i < m_NodeCount; i++) {
			// Even vertices are the bottom and odd vertices the surface at the same x. u runs
			// across the width; v is 0 at the bottom and 1 at the top.
			_Vectors [i * 2] = new Vector3 (_NodeXs [i], _Bottoms [i]);
			_Vectors [i * 2 + 1] = new Vector3 (_NodeXs [i], _NodeYs [i]);
			uv [i * 2] = new Vector2 (unit * i, 0);
			uv [i * 2 + 1] = new Vector2 (unit * i, 1);
		}
		/// 三角形设置
		for (int i = 0; i < _EdgeCount; i++) {
			// Triangles (2i,2i+1,2i+2) and (2i+2,2i+1,2i+3) fill the quad between node i and node
			// i+1.
			tris [i * 6] = i * 2;
			tris [i * 6 + 1] = i * 2 + 1;
			tris [i * 6 + 2] = i * 2 + 2;
			tris [i * 6 + 3] = i * 2 + 2;
			tris [i * 6 + 4] = i * 2 + 1;
			tris [i * 6 + 5] = i * 2 + 3;
			//触发器用来检测掉水的代码设置
			m_Colliders [i] = new GameObject ();
			// DestroyColliders finds the triggers by this exact name.
			m_Colliders [i].name = "Trigger";
			m_Colliders [i].AddComponent<BoxCollider2D> ();
			m_Colliders [i].transform.parent = transform;
			// Each trigger is centred horizontally on its segment, half a unit below the top of
			// the segment's left node, and is scaled to the segment width.
			m_Colliders [i].transform.localPosition = new Vector3 (left + wide * (i + 0.5f) / _EdgeCount, _Tops [i] - 0.5f, 0);
			m_Colliders [i].transform.localScale = new Vector3 (wide / _EdgeCount, 1, 1);
			m_Colliders [i].GetComponent<BoxCollider2D> ().isTrigger = true;
			m_Colliders [i].AddComponent<WaterDetector> ();
		}
		#endregion
		///赋值生成网格
		mesh.vertices = _Vectors;
		mesh.uv = uv;
		mesh.triangles = tris;
		MeshFilter meshFilter = GetComponent<MeshFilter> ();
		meshFilter.mesh = mesh;
		m_Mesh = mesh;

		#region 设置效果
		// When there are more than one idle wave per 10 nodes, the pre-simulation is skipped
		// (IdleWave refuses that case as well). Three waves need at least 30 nodes.
		if (_IdleWaveNum * 10 > m_NodeCount) {
			if (_Type == Type.Animation) {
				DestroyColliders ();
			}
			return;
		}
		// Runs on the full node range so the mesh starts with waves already formed.
		for (int i = 0; i < 60; i++) {//预先模拟60次波动
			IdleWave ();
			WaveLaw ();
			UpdateWater ();
		}
		// Animation water loses its triggers, so WaterDetector never calls Splash, and Splash
		// returns early in any case.
		if (_Type == Type.Animation) {//动画类型删除触发器
			DestroyColliders ();
		}
		#endregion
	}

	void DestroyColliders ()
	{
		int child = 0;
		// The index only advances past kept children, because an immediate destroy shifts the
		// later children down.
		while (transform.childCount > child) {
			Transform tra = transform.GetChild (child);
			if (tra.name == "Trigger") {
				DestroyImmediate (tra.gameObject);
			} else {
				child++;
			}
		}
	}


	/*水体可能很大，只计算摄像机附近的结点，对X方向的活动区间进行计算*/
	void UpdateRange ()
	{
		if (!m_CameraTra) {
			m_NodeFrom = 0;
			m_NodeTo = m_NodeCount;
			return;
		}
		Vector3 localPos = m_Transform.InverseTransformPoint (m_CameraTra.position);
		float cameraX = localPos.x;
		// With the camera beyond the margin the range is empty, so WaveLaw and UpdateWater leave
		// every node as it is.
		if (cameraX < m_MinX || cameraX > m_MaxX) {
			m_NodeFrom = 0;
			m_NodeTo = 0;
			return;
		}
		//结点数少于最大活动结点数时全部激活

		if (m_NodeCount < _MaxActiveNodes) {
			m_NodeFrom = 0;
			m_NodeTo = m_NodeCount;
			return;
		}
		//裁剪运算，限定最多显示区域数量
		float fromX = cameraX - m_EdgeUnit * _MaxActiveNodes * 0.5f - _NodeXs [0];
		float toX = cameraX + m_EdgeUnit * _MaxActiveNodes * 0.5f - _NodeXs [0];

		m_NodeFrom = Mathf.Clamp (Mathf.RoundToInt (fromX / m_EdgeUnit), 0, m_NodeCount);
		m_NodeTo = Mathf.Clamp (Mathf.RoundToInt (toX / m_EdgeUnit), 0, m_NodeCount);

	}
	/// 刷新浪花效果所有数据
	void UpdateWater ()
	{
		///所有原始点数据修正
		for (int i = m_NodeFrom; i < m_NodeTo; i++) {
			// Only vertices in the active range are rewritten; the rest keep their last values,
			// but the whole array is uploaded.
			_Vectors [i * 2] = new Vector3 (_NodeXs [i], _Bottoms [i]);
			_Vectors [i * 2 + 1] = new Vector3 (_NodeXs [i], _NodeYs [i]);
		}
		m_Mesh.vertices = _Vectors;
		// Runs after the upload, so the smoothed ends appear in the mesh on the next step.
		BufferEdge ();
	}



	void BufferEdge ()
	{
		for (int i = 0, ratio = 6; i < ratio && i < m_NodeCount; i++) {//不平滑度
			// Pulls the six nodes at each end toward rest height by i/6. Node 0 keeps none of its
			// displacement, and node 3 keeps half.
			_NodeYs [i] = (_NodeYs [i] - _Tops [i]) * ((float)i / ratio) + _Tops [i];
			int anotherIndex = m_NodeCount - i - 1;
			_NodeYs [anotherIndex] = (_NodeYs [anotherIndex] - _Tops [i]) * ((float)i / ratio) + _Tops [i];
		}
	}

	void WaveLaw ()
	{
		//----------------1.数据模拟-波动区间
		for (int i = m_NodeFrom; i < m_NodeTo; i++) {
			//     加速度=张力系数*（节点高-顶线）+速度*衰减系数
			float acceleration = _Tension * (_NodeYs [i] - _Tops [i]) + _Velocities [i] * _Damping;

			acceleration += m_IdleForces [i];
			_Accelerations [i] = -acceleration;
			///加速度单位-单位面积上的受力，直接指定每帧的位移或速度
			_NodeYs [i] += _Velocities [i];
			_Velocities [i] += _Accelerations [i];

		}
		///----------------2.波浪形成-波动区间
		float[] leftDeltas = new float[m_NodeCount];
		float[] rightDeltas = new float[m_NodeCount];
		// In each pass a node's displacement is compared with its neighbours', and spread times
		// the difference goes into the neighbour's velocity. Example: spread 0.05 with one node
		// raised 1 gives each neighbour +0.05. The neighbour just outside the range has its
		// velocity zeroed instead.
		for (int j = 0; j < 8; j++) {//波能传播，每帧执行8次
			for (int i = m_NodeFrom; i < m_NodeTo; i++) {
				if (i > 0) {//与左边差值
					leftDeltas [i] = _Spread * ((_NodeYs [i] - _Tops [i]) - (_NodeYs [i - 1] - _Tops [i - 1]));
					if (i == m_NodeFrom) {
						_Velocities [i - 1] = 0;
					} else {
						_Velocities [i - 1] += leftDeltas [i];
						///波速单位-持续作用于下个点
					}
				}
				if (i < m_NodeCount - 1) {//与右边差值
					rightDeltas [i] = _Spread * ((_NodeYs [i] - _Tops [i]) - (_NodeYs [i + 1] - _Tops [i + 1]));
					if (i == m_NodeTo - 1) {
						_Velocities [i + 1] = 0;
					} else {
						_Velocities [i + 1] += rightDeltas [i];
					}
				} 
			}
			// Heights are changed only after all deltas of the pass are computed, so each pass
			// reads consistent values.
			for (int i = m_NodeFrom; i < m_NodeTo; i++) {
				if (i > 0) {
					_NodeYs [i - 1] += leftDeltas [i];

				}
				if (i < m_NodeCount - 1) {
					_NodeYs [i + 1] += rightDeltas [i];
				}
			}
		}
	}
	#endregion

	#region 运动控制
	/// <summary>
	/// 待机波浪效果-可以多波者会同时存在，如小河流或者大海因地理位置造成的常年自然波动，应区别对待，这里只考虑片刻的海面湖面状态。
	/// </summary>
	void IdleWave ()
	{
		if (_IdleWaveNum * 10 > m_NodeCount) {
			return;
		}
		if (_IdleWaveForce > 0 && _IdleWaveNum > 0) {//持续作用，直到下一轮覆盖
			/*获波范围*/
			int waveInterval = m_NodeCount / _IdleWaveNum; 
			// Recreated on every step, so each push lasts one fixed step.
			m_IdleForces = new float[m_NodeCount];
			// Advances _IdleWavesSpeed columns per second. The negated force becomes upward
			// acceleration in WaveLaw once the column's integer part changes.
			m_IdleWaveCounter = Mathf.MoveTowards (m_IdleWaveCounter, waveInterval - 1, Time.fixedDeltaTime * _IdleWavesSpeed);//计数到达波间隔末尾后重置为0
			if ((int)m_IdleWaveCounter != m_LastIdleWaveColumn) {//多方位波浪控制
				for (int i = 0; i < _IdleWaveNum; i++) {//波源不会走动，只会原地作用
					int columnIndex = (int)m_IdleWaveCounter + i * waveInterval;
					m_IdleForces [columnIndex] -= _IdleWaveForce;
				}
				m_LastIdleWaveColumn = (int)m_IdleWaveCounter;
			} 
			if (m_IdleWaveCounter == waveInterval - 1) {
				m_IdleWaveCounter = 0;
			}
		}
	}
	#endregion

	#region 基于浮力的2d物理
	/// <summary>
	/// 水体2D下的物理作用
	/// </summary>
	void WaterPhysics ()
	{ 
		///水表面高，没有考虑表面倾斜度
		float waterLevel = m_Transform.TransformPoint (_Size / 2).y;
		for (int i = 0; i < m_Rigidbodies.Count; i++) {
			///浸没比例
			float localOffset = waterLevel - (m_FloatingObjects [i].m_Pos.y - m_FloatingObjects [i]._Size.y * 0.5f) - m_FloatingObjects [i]._SinikDepth;
			// Example: level 0, an object centred at 0 with height 1 and sink depth 0: the offset
			// is 0.5, so it is half submerged.
			float submerged = Mathf.Clamp01 (localOffset / m_FloatingObjects [i]._Size.y);
			//浮力方向的垂直力
			Vector3 buoyancy = Vector3.up * submerged * m_Rigidbodies [i].mass * m_Rigidbodies [i].gravityScale * m_Gravity / m_FloatingObjects [i]._Density;
			//水阻力，与速度方向相反
			Vector3 drag = -m_Rigidbodies [i].velocity * _Drag * m_Rigidbodies [i].mass;
			m_Rigidbodies [i].AddForce (buoyancy + drag);
			Debug.DrawRay (m_FloatingObjects [i].m_Pos, drag, Color.red);
			Debug.DrawRay (m_FloatingObjects [i].m_Pos, buoyancy, Color.yellow);
			//固定角度-没有考虑x轴
			if (m_FloatingObjects [i]._FixRotation) {
				float eulerAngles = m_Rigidbodies [i].transform.eulerAngles.z;
				// Maps z to -180..180 so the righting torque turns toward zero the short way.
				if (eulerAngles > 180) {//转换角度值范围为-180到180
					eulerAngles -= 360;
				}
				m_Rigidbodies [i].AddTorque (-eulerAngles * m_Rigidbodies [i].mass);//摆正角度
			}
			//角阻力
			float angularDrag = -m_Rigidbodies [i].angularVelocity * _AngularDrag;
			m_Rigidbodies [i].AddTorque (angularDrag);
		}

	}

	void OnTriggerEnter2D (Collider2D _collider)
	{
		FloatingObject floatingObject = _collider.GetComponent<FloatingObject> ();
		if (floatingObject != null)//如果添加了该脚本范围之内
			if (!m_FloatingObjects.Contains (floatingObject)) {
				if (_IntoWaterAudio && _Type == Type.Interaction) {
					GameObject go = new GameObject ("Audio:" + _IntoWaterAudio.name);
					go.transform.parent = transform;
					AudioSource Audio = go.AddComponent<AudioSource> ();
					Audio.clip = _IntoWaterAudio;
					if (_collider.rigidbody2D) {
						// Volume grows with speed: 10 units/s gives 0.5.
						Audio.volume = _collider.rigidbody2D.velocity.magnitude * 0.05f;
					}
					Audio.Play ();
					Destroy (go, _IntoWaterAudio.length);
				}
				m_Rigidbodies.Add (_collider.rigidbody2D);
				m_FloatingObjects.Add (floatingObject);
			}
	}

	void OnTriggerExit2D (Collider2D _collider)
	{
		FloatingObject floatingObject = _collider.GetComponent<FloatingObject> ();
		if (floatingObject != null) {
			// Both entries are removed together so the lists stay aligned.
			m_Rigidbodies.Remove (_collider.rigidbody2D);
			m_FloatingObjects.Remove (floatingObject);
		}
	}
	#endregion
	#region 编辑器辅助绘制
	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.blue;
		// Draws the _Size box at the world position, ignoring rotation and scale.
		Gizmos.DrawWireCube (transform.position, new Vector3 (_Size.x, _Size.y));
	}
	#endregion
}
