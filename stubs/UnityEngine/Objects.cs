// Stand-in for the Unity engine's scene objects, no renderer: only the members that the scripts
// call, each doing its real work. Transforms have no rotation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    public string name { get; set; }

    /// <summary>
    /// Clones the object of a component or game object with all its components and child objects.
    /// Fields that refer to the original's objects or components point at their clones, other
    /// references stay, and each cloned Renderer gets its own copy of its material.
    /// </summary>
    public static Object Instantiate(Object original) {
      var clones = new Dictionary<Object, Object>();
      CloneTree(original as GameObject ?? ((Component)original).gameObject, null, clones);
      foreach (var pair in clones) {
        if (pair.Key is Component && !(pair.Key is Transform)) {
          CopyFields(pair.Key, pair.Value, clones);
        }
      }
      return clones[original];
    }

    private static void CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> clones) {
      var clone = new GameObject(original.name);
      clone.SetActive(original.activeSelf);
      clone.transform.parent = parent;
      clone.transform.localPosition = original.transform.localPosition;
      clone.transform.localScale = original.transform.localScale;
      clones[original] = clone;
      foreach (var component in original.components) {
        clones[component] = component is Transform ? clone.transform : clone.AddComponent(component.GetType());
      }
      foreach (var child in original.transform.children.ToList()) {
        CloneTree(child.gameObject, clone.transform, clones);
      }
    }

    private static void CopyFields(Object original, Object clone, Dictionary<Object, Object> clones) {
      const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      for (var type = original.GetType(); type != typeof(Object); type = type.BaseType) {
        foreach (var field in type.GetFields(flags)) {
          object value = field.GetValue(original);
          field.SetValue(clone, value is Object o && clones.TryGetValue(o, out var mapped) ? mapped : value);
        }
      }
      if (clone is Renderer renderer) {
        renderer.material = new Material(renderer.material);
      }
    }
  }

  public class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name) {
      this.name = name;
      activeSelf = true;
      transform = AddComponent<Transform>();
      Engine.objects.Add(this);
    }

    public Transform transform { get; }

    public bool activeSelf { get; private set; }

    /// <summary>A child of an inactive object is inactive.</summary>
    public bool activeInHierarchy {
      get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value) {
      // Only the flag changes here, unlike Unity, where activating or deactivating also calls
      // OnEnable or OnDisable on the object's scripts.
      activeSelf = value;
    }

    public T AddComponent<T>() where T : Component {
      return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type type) {
      // Unity calls Awake on a component added to an active object at once; this stub only creates
      // and attaches it, so a script's first call comes from Engine's Start.
      var component = (Component)Activator.CreateInstance(type);
      component.gameObject = this;
      components.Add(component);
      return component;
    }

    public T GetComponent<T>() where T : Component {
      return components.OfType<T>().FirstOrDefault();
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }

    public Transform transform { get { return gameObject.transform; } }

    public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
  }

  public class Behaviour : Component {
    public bool enabled { get; set; } = true;
  }

  public class MonoBehaviour : Behaviour {
  }

  public class Transform : Component {
    internal readonly List<Transform> children = new List<Transform>();
    private Transform parentTransform;

    public Vector3 localPosition;

    public Vector3 localScale = Vector3.one;

    /// <summary>Setting the parent keeps the local position and scale.</summary>
    public Transform parent {
      get { return parentTransform; }
      // Unity's parent setter keeps the world position and changes localPosition to match. This
      // stub leaves localPosition and localScale as they are, so the world position moves with the
      // new parent.
      set {
        parentTransform?.children.Remove(this);
        parentTransform = value;
        value?.children.Add(this);
      }
    }

    public Vector3 position {
      get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
      set { localPosition = parent == null ? value : parent.ToLocal(value); }
    }

    public Vector3 TransformPoint(Vector3 point) {
      var inParent = new Vector3(localPosition.x + localScale.x * point.x,
                                 localPosition.y + localScale.y * point.y,
                                 localPosition.z + localScale.z * point.z);
      return parent == null ? inParent : parent.TransformPoint(inParent);
    }

    private Vector3 ToLocal(Vector3 world) {
      var inParent = parent == null ? world : parent.ToLocal(world);
      return new Vector3((inParent.x - localPosition.x) / localScale.x,
                         (inParent.y - localPosition.y) / localScale.y,
                         (inParent.z - localPosition.z) / localScale.z);
    }
  }

  /// <summary>A perspective camera at its position looking along +z; screen origin bottom left.</summary>
  public class Camera : Behaviour {
    public float fieldOfView = 60f;

    public float aspect { get { return (float)Engine.screenWidth / Engine.screenHeight; } }

    /// <summary>point.z is the distance in front of the camera.</summary>
    public Vector3 ScreenToWorldPoint(Vector3 point) {
      float halfHeight = point.z * Mathf.Tan(fieldOfView / 2f * Mathf.Deg2Rad);
      Vector3 eye = transform.position;
      return new Vector3(eye.x + (2f * point.x / Engine.screenWidth - 1f) * halfHeight * aspect,
                         eye.y + (2f * point.y / Engine.screenHeight - 1f) * halfHeight,
                         eye.z + point.z);
    }
  }

  public class Renderer : Component {
    public bool enabled = true;

    public Material material = new Material();
  }

  public class Material : Object {
    public Texture mainTexture;

    public Vector2 mainTextureScale = new Vector2(1f, 1f);

    public Vector2 mainTextureOffset;

    public Material() {
    }

    public Material(Material source) {
      mainTexture = source.mainTexture;
      mainTextureScale = source.mainTextureScale;
      mainTextureOffset = source.mainTextureOffset;
    }
  }

  public class Texture : Object {
  }

  public class GUIText : Behaviour {
  }

  public static class Resources {
    /// <summary>A Texture named path when Resources/path.(any extension) lies beside the program, else null.</summary>
    public static Object Load(string path) {
      string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
      bool found = Directory.Exists(folder) && Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length > 0;
      // Any matching file gives a bare Texture named by the path, unlike Unity, which loads the
      // asset as its own type.
      return found ? new Texture { name = path } : null;
    }
  }
}
