using UnityEngine;

/// <summary>
/// The car transform trails a detached Rigidbody: forces act in physics steps, and each frame
/// copies the body's position here.
/// </summary>
public class CarArcadeController : MonoBehaviour {
    [SerializeField]
    private Rigidbody RB;           //физическое тело шара
    private float SpeedInput;   //переменная с указателем на прямое движение
    private float TurnInput;    //переменная с указателем на поворот
    public LayerMask Driveable;     //для луча
    public Transform GroundRayPoint;   //точка луча
    bool IsGrounded;    //на земле или в воздухе
    public float ForwardAcc = 8f;     //ускорение вперед
    public float ReverseAcc = 4f;     //ускорение назад
    public float MaxSpeed = 50f;     //максимальная скорость
    public float TurnStrength = 180f;     //сила поворота
    public float GravityForce = 10f;     //сила гравитации
    public float DragOnGround = 3f;     //сила замедления при управлении
    public bool IsCamLock;
    private bool InputEnabled = true;    //управление включено
    public float GroundRayLength = 0.5f;     //длина луча

    private void Start() {
        // Unparented so turning this transform no longer moves the body.
        RB.transform.parent = null;     //отсоединение физического тела от объекта
    }

    private void Update() {
        LockCamera();   //функция для проверки фиксации камеры
        GetInputs();    //функция для получения ввода
        SetCarPosition();   //функция устанавливает позицию физического тела
        SetCarRotation();   //функция устанавливает поворот объекта следуя повороту физического тела
    }

    private void FixedUpdate()  {
        EvalIfCarIsGrounded();  //функция для проверки: машина на земле или в воздухе
        CarMovement();  //функция для передвижению машины
    }

    private void SetGravity(RaycastHit hit) {
        Debug.Log(hit.transform.name);
        float gravitationalAcceleration = -9.81f; 
        Vector3 gravityDirection = (hit.point - transform.position).normalized; 
        Vector3 gravity = gravityDirection * gravitationalAcceleration;
        // Pulls along the car's down axis, just aligned to the ground normal, so on slopes it
        // presses into the surface.
        RB.AddForce(-transform.up * GravityForce);
    }

    private void GetInputs()    {
        SpeedInput = 0f;   //без ввода машина не разгоняется
        if (Input.GetAxis("Vertical") > 0)  {
            // Axis -1..1 becomes force: full throttle gives 8 * 1000 = 8000, full reverse -4000.
            SpeedInput = Input.GetAxis("Vertical") * ForwardAcc * 1000f;   //ускорение машины вперед
        } else if (Input.GetAxis("Vertical") < 0)   {
            SpeedInput = Input.GetAxis("Vertical") * ReverseAcc * 1000f;   //ускорение машины назад
        }
        TurnInput = Input.GetAxis("Horizontal");   //поворот машины
    }

    private void SetCarPosition()   {
        transform.position = RB.transform.position; //устанавливает собственную позицию
    }

    private void SetCarRotation()   {
        // Turning scales with throttle, so the car never turns without it and steering flips in
        // reverse; full input gives 180 degrees per second.
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + (new Vector3(0f, TurnInput * TurnStrength * Input.GetAxis("Vertical") * Time.deltaTime, 0f)));   //устанавливает собственный поворот
    }

    private void EvalIfCarIsGrounded()  {   //функция для проверки: машина на земле или в воздухе
        if (Physics.Raycast(GroundRayPoint.position, -transform.up, out RaycastHit hit, GroundRayLength, Driveable)) {
            IsGrounded = true;  //машина на земле
            // Aligns the car's up with the surface normal by the smallest rotation.
            transform.rotation = Quaternion.FromToRotation(transform.up, hit.normal) * transform.rotation;
            Quaternion.Slerp(transform.rotation, transform.rotation, 100f);
            SetGravity(hit);   //устанавливает гравитацию
        } else {
            IsGrounded = false;     //машина не на земле
        }
    }

    private void CarMovement()  {
        Debug.Log(IsGrounded);
        if (IsGrounded) {   //машина на земле
            RB.drag = DragOnGround; //задает сопротивление при движении
            if (Mathf.Abs(SpeedInput) > 0)  { //если есть управление
                RB.AddForce(transform.forward * SpeedInput); //перемещает машину вперед или назад                    
            }
        } else {    //если машина не на земле
            RB.drag = 0.1f; //меняет сопротивление
            // World-down pull of GravityForce * 100, 1000 by default.
            RB.AddForce(Vector3.up * -GravityForce * 100f);    //добавляет силу к физическому телу
        }
    }

    private void LockCamera()   {
        if (Input.GetMouseButtonDown(1)) {
            IsCamLock = !IsCamLock;
        }
        if (Input.GetAxisRaw("UpDown") != 0) {
            if (!InputEnabled) //если управление не доступно
                return; //выходим из функции
            // Latches until the axis returns to zero, so a held key toggles the lock once.
            InputEnabled = false;   //отключает ввод
            if (Input.GetAxisRaw("UpDown") < 0) { //если нажат WASD или кнопки со стрелочками
                IsCamLock = !IsCamLock; //устанавливает значение бола противоположным
            }
        } else {
            InputEnabled = true;    //включает ввод
        }
    }

    private void OnDrawGizmos() {   //функция Unity для дебаггинга
        Gizmos.color = Color.red;   //цвет для дебаггинга

        Gizmos.DrawRay(GroundRayPoint.position, -transform.up * GroundRayLength);    
    }
}
