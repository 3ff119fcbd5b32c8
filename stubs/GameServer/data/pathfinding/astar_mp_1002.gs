{"astar_mp_1002": ""}
