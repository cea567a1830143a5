using System;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : MonoBehaviour
{
    
    public static CreditsScreen instance;
    public List<CreditCell> AllCells = new List<CreditCell>();
    
    
    public TextMeshProUGUI NameTooltip;
    public TextMeshProUGUI DescriptionTooltip;
    public TextMeshProUGUI FlavorTooltip;
    public TextMeshProUGUI fixedText;
    [SerializeField] private Selectable close;
    [SerializeField] private List<Selectable> selectables = new();
    private int maxLine = 5;

    private void Awake()
    {
        instance = this;

        NameTooltip.text = "";
        fixedText.gameObject.SetActive(false);
    }


    public void UpdateTooltipText(string name)
    {
        if (NameTooltip != null)
        {
            fixedText.gameObject.SetActive(true);
            Debug.Log(name);
            // Only the display name loses the "thanks_" prefix; the lookup key below keeps it.
            string nameNoStart = name.Trim().Replace("thanks_","");
            // The key is lower case with spaces removed; the text comes from the "1" and "3"
            // suffixed phrases.
            string nameStart = name.ToLower().Replace(" ", "");
            NameTooltip.text = nameNoStart;
            DescriptionTooltip.text = LeanLocalization.GetTranslationText(nameStart +"1");
            FlavorTooltip.text =  LeanLocalization.GetTranslationText(nameStart + "3");
        }
    }
    
    private void SetSelectablesDebug() {
		if (selectables == null || selectables.Count == 0) {
			Debug.LogWarning("Selectables list is empty or null.");
			return;
		}
        
		// maxLine is the grid width; zero would break the column modulo below.
		if (maxLine <= 0) {
			Debug.LogError("maxLine must be greater than 0.");
			return;
		}
        
		int count = selectables.Count;

		// 첫 순회: 각 Selectable의 Navigation을 Explicit 모드로 설정
		for (int i = 0; i < count; i++) {
			Selectable current = selectables[i];
			// Row-major grid: index 7 with width 5 is column 2 of row 1.
			int col = i % maxLine;
			Navigation nav = new Navigation();
			nav.mode = Navigation.Mode.Explicit;
            
			// 아래쪽: 예를 들어, 한 줄 아래는 i + maxLine (만약 유효한 인덱스라면)
			int downIndex = i + maxLine;
			if (downIndex < count) {
				nav.selectOnDown = selectables[downIndex];
			}
            
			// 위쪽: i - maxLine (만약 존재하면)
			int upIndex = i - maxLine;
			if (upIndex >= 0) {
				nav.selectOnUp = selectables[upIndex];
			}
            
			// 왼쪽: 같은 줄 내 이전 항목 (col > 0이면 존재)
			if (col > 0) {
				nav.selectOnLeft = selectables[i - 1];
			}
            
			// 오른쪽 처리:
			// - 만약 현재 항목이 한 줄의 마지막 행(col == maxLine - 1)이라면,
			//   오른쪽은 반드시 close 객체로 설정 (기존에 설정된 것과 무관하게)
			// - 그렇지 않으면, 같은 줄의 다음 항목으로 설정 (마지막 원소면 오른쪽 없음)
			if (col == maxLine - 1) {
				// The last column always leads right to close, even when there is no item there.
				nav.selectOnRight = close;
			} else {
				int rightIndex = i + 1;
				if (rightIndex < count) {
					nav.selectOnRight = selectables[rightIndex];
				}
			}
            
			current.navigation = nav;
		}
        
		// close 객체의 Navigation 설정: 왼쪽은 첫 줄의 마지막 항목(selectables[maxLine - 1])으로 연결.
		if (close != null && maxLine > 0 && count >= maxLine) {
			Navigation closeNav = close.navigation;
			closeNav.mode = Navigation.Mode.Explicit;
			closeNav.selectOnLeft = selectables[maxLine - 1];
			close.navigation = closeNav;
		}
		
		Debug.Log($"Navigation set for {count} selectables, with grid width {maxLine}.");
    }

}
