using System.Collections.Generic;
using UnityEngine;

public class ScreenModel : MonoBehaviour {
  public List<GameObject> screens;
  public List<GameObject> popups;
  public static ScreenModel instance;
  // Start is called before the first frame update
  private void Awake() {
    // Keeps the first instance; any later copy destroys its own GameObject.
    if (instance != null && instance != this) {
      Destroy(gameObject);
    } else {
      instance = this;
    }
  }
  void Start() {

  }

  // Update is called once per frame
  void Update() {

  }

  /// <summary>
  /// Matches on GameObject name and returns null when no entry has that name.
  /// </summary>
  public GameObject GetScreen(string screen) {
    return screens.Find(x => x.name == screen);
  }
  public GameObject GetPopup(string popup) {
    return popups.Find(x => x.name == popup);
  }
}
