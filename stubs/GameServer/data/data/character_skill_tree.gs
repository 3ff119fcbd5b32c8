{"character_skill_tree": {"Content": [
{"Id": "ace", "orders": [{"skills": [{"level": 0, "order": 1, "pk": "ace_1", "icon": "skill_1", "name": "skill_1", "enabled": 1, "require_level": 1, "require_gold": 0, "require_diamond": 0, "weightedValue": 1, "skillId": "1", "passiveSkillParam": {"attribute": 0, "value": 0}}, {"level": 1, "order": 1, "pk": "ace_2", "icon": "skill_1", "name": "skill_1", "enabled": 1, "require_level": 1, "require_gold": 500, "require_diamond": 5, "weightedValue": 1.1, "skillId": "2", "passiveSkillParam": {"attribute": 0, "value": 0}}]}]}
]}}
