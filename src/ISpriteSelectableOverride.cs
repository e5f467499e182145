namespace BelmeZa
{
    using System;

    /// <summary>
    /// Swaps sprites on selection state changes.
    /// </summary>
    public interface ISpriteSelectableOverride : ISpriteSwapOverride
    {
        /// <summary>
        /// Int state, matching the int passed by StateUpdated.
        /// </summary>
        int CurrentSelectionState { get; }

        /// <summary>
        /// 스프라이트 오버라이드를 사용하기 때문에 Selectable과 같은 해당 속성을 구현함
        /// </summary>
        bool interactable { get; }

        /// <summary>
        /// 선택 스프라이트 오버라이드 사용시 선택 상태 변경을 알리기 위해 추가된 이벤트
        /// Sprite의 변경 유무는 이벤트 전달되는 bool상태를 통해 알아내는 방식.
        /// </summary>
        event Action<int, bool> StateUpdated;

        /// <summary>
        /// 선택 상태 저장해둔 변경 상태 초기화
        /// </summary>
        void ClearStateUpdate();
    }
}
