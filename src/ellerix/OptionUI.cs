/*
 * Options panel that uses BaseUI's show, hide and button handling unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix{
public class OptionUI : BaseUI {

	public OptionUI(){
	}
}
}
